/*
 * No [Key]: EF picks Id by convention and, as a long, has the store generate it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class playergooglecategory
    {
        public long Id { get; set; }

        public Guid PlayerID { get; set; }
    }
}
