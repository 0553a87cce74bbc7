/*
 * Player-to-playlist link with its own PhpId key, so the key itself does not stop repeated pairs.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class playerhasplaylist
    {
        [Key]
        public Guid PhpId { get; set; }

        public Guid PlayerID { get; set; }

        public Guid PlaylistID { get; set; }
    }
}
