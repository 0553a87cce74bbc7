/*
 * Row keyed by MapUid that links a layout map to a player uid.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities.PlayerMultiscreen
{
    public class PlayerMultiscreenLayoutPlayerMap
    {
        [Key]
        public Guid MapUid { get; set; }

        public Guid PlayerUid { get; set; }
    }
}
