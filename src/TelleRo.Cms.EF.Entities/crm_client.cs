/*
 * EF entity whose int key is store-generated by EF convention; the nullable ClientId makes the
 * client navigation optional.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class crm_client
    {
        [Key]
        public int Id { get; set; }

        public Guid? ClientId { get; set; }

        [ForeignKey("ClientId")]
        public Client client { get; set; }
    }
}
