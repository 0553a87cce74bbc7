/*
 * Row pairing a tags id with a player id, keyed by its own long Id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class PlayerExclusion
    {
        public long Id { get; set; }

        public long TagsId { get; set; }

        public Guid PlayerId { get; set; }
    }
}
