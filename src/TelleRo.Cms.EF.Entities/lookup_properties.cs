/*
 * Property lookup table; DatabaseGenerated None means callers must assign PropertyID themselves
 * rather than the database.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class lookup_properties
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int PropertyID { get; set; }

        public string PropertyTitle { get; set; }
    }
}
