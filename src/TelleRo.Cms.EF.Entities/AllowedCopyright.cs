using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    /// <summary>
    /// A copyright group that a client may use.
    /// </summary>
    public class AllowedCopyright
    {
        [Key, Column(Order = 0)]
        public Guid ClientId { get; set; }

        [Key, Column(Order = 1)]
        public Guid CopyrighGroupID { get; set; }
    }
}
