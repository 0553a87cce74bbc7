/*
 * Composite key of PlayerID then URN, so each player can hold a given URN only once.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class designsbanned
    {
        [Key, Column(Order = 0)]
        public Guid PlayerID { get; set; }

        [Key, Column(Order = 1)]
        public string URN { get; set; }
    }
}
