/*
 * Row keyed by ID holding an info bar CSS string.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class configuration
    {
        public Guid ID { get; set; }

        public string InfoBarCss { get; set; }
    }
}
