/*
 * Security object keyed by ObjectId, with a nullable ParentObjectId held by value and no
 * navigation.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class security_objects
    {
        [Key]
        public Guid ObjectId { get; set; }

        public string DisplayName { get; set; }

        public Guid? ParentObjectId { get; set; }
    }
}
