using System;

namespace TelleRo.WebApi.Data.Repositories
{
    /// <summary>
    /// Plain property bag with no validation. DurationMs is in milliseconds, and ClietnId may be
    /// null.
    /// </summary>
    public class BundleInfo
    {
        public Guid? ClietnId { get; set; }

        public Guid? CopyrightType { get; set; }

        public Guid? CopyrightTypeGroup { get; set; }

        public int DurationMs { get; set; }

        public string Name { get; set; }

        public bool Public { get; set; }

        public bool Shuffle { get; set; }

        public bool Video { get; set; }
    }
}
