/*
 * Settings row keyed by MultiscreenSettingsID, holding an info bar background colour string and an
 * integer span.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class playermsadsettings
    {
        [Key]
        public Guid MultiscreenSettingsID { get; set; }

        public string InfoBarBackgroundColor { get; set; }

        public int MultiscreenSpan { get; set; }
    }
}
