/*
 * Maps a row of the Tags table: a named tag that belongs to a client and is tied to one player by
 * PlayerId.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    [Table("Tags")]
    public class TagEntity
    {
        public long Id { get; set; }

        public Guid ClientId { get; set; }

        public string Name { get; set; }

        public Guid PlayerId { get; set; }
    }
}
