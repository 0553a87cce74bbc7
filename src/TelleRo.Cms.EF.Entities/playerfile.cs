/*
 * Keyed by FileID, with three separate integer status columns whose values this class neither
 * limits nor relates.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class playerfile
    {
        [Key]
        public Guid FileID { get; set; }

        public int LocalStatus { get; set; }

        public int ClientStatus { get; set; }

        public int ServerStatus { get; set; }
    }
}
