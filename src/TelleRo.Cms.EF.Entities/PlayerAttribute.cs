/*
 * Row linking an attribute id to a player id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class PlayerAttribute
    {
        public Guid Id { get; set; }

        public Guid PlayerId { get; set; }
    }
}
