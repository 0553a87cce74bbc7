/*
 * Attaches a value to a property, with an optional attribute id, a location string, a priority and
 * a last-modified time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class AttributeValue
    {
        public Guid Id { get; set; }

        public Guid PropertyId { get; set; }

        /// <summary>
        /// Nullable, so a row may exist without any attribute.
        /// </summary>
        public Guid? AttributeId { get; set; }

        public string Location { get; set; }

        public int Priority { get; set; }

        public DateTime LastModified { get; set; }
    }
}
