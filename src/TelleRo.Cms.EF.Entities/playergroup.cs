/*
 * Group keyed by a string GroupId, which the application must supply, plus a name.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class playergroup
    {
        [Key]
        public string GroupId { get; set; }

        public string Name { get; set; }
    }
}
