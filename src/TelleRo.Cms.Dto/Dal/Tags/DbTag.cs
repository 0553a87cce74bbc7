/*
 * Tag with a long id, name, owning client, text Type and a player id.
 */
using System;

namespace TelleRo.Cms.Dto.Dal.Tags
{
    public class DbTag
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public Guid ClientId { get; set; }

        public string Type { get; set; }

        public Guid PlayerId { get; set; }
    }
}
