/*
 * Task row keyed by taskid, carrying only an integer statusid whose values are not defined here.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class playertask
    {
        [Key]
        public Guid taskid { get; set; }

        public int statusid { get; set; }
    }
}
