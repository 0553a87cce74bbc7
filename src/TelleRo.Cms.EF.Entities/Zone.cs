/*
 * Zone row assigned to an id, with its Type kept as a plain int.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class Zone
    {
        public Guid Id { get; set; }

        public Guid AssignedTo { get; set; }

        public int Type { get; set; }
    }
}
