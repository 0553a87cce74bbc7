/*
 * Lookup entity pairing an int key with a text value.
 */
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class crm_contact_department
    {
        [Key]
        public int Id { get; set; }

        public string Value { get; set; }
    }
}
