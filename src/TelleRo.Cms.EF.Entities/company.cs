/*
 * Row keyed by ID holding two integer companion values, factor and speed.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class company
    {
        public Guid ID { get; set; }

        public int CompanionFactor { get; set; }

        public int CompanionSpeed { get; set; }
    }
}
