/*
 * Bundle summary: id, name, an int Duration, shuffle flag and last-updated time.
 */
using System;

namespace TelleRo.Cms.Dto.Dal.Common
{
    public class PublicBundle
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public int Duration { get; set; }

        public bool Shuffle { get; set; }

        public DateTime Updated { get; set; }
    }
}
