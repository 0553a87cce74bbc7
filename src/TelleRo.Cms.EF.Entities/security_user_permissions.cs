/*
 * One row per user and object, as the key is UserId then ObjectId; Permission is nullable, so a
 * row may carry no value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class security_user_permissions
    {
        [Key, Column(Order = 0)]
        public Guid UserId { get; set; }

        [Key, Column(Order = 1)]
        public Guid ObjectId { get; set; }

        public int? Permission { get; set; }
    }
}
