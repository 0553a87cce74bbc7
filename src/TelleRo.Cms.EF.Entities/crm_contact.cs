/*
 * EF entity for a contact, keyed by a long, with five nullable foreign keys, each paired with a
 * navigation property that the ForeignKey attribute ties to it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class crm_contact
    {
        [Key]
        public long Id { get; set; }

        public int? EmployeeStatusId { get; set; }

        public int? DepartmentId { get; set; }

        public int? EmployeeTypeId { get; set; }

        public int? CrmClientId { get; set; }

        public Guid? PlayerId { get; set; }

        /// <summary>
        /// Every foreign key here is nullable, so each relationship is optional and a contact can
        /// be saved with none of them set.
        /// </summary>
        [ForeignKey("EmployeeStatusId")]
        public crm_contact_employee_status crm_contact_employee_status { get; set; }

        [ForeignKey("DepartmentId")]
        public crm_contact_department crm_contact_department { get; set; }

        [ForeignKey("EmployeeTypeId")]
        public crm_contact_employee_type crm_contact_employee_type { get; set; }

        /// <summary>
        /// A single reference despite its plural name; it resolves through CrmClientId to
        /// crm_client.Id.
        /// </summary>
        [ForeignKey("CrmClientId")]
        public crm_client crm_clients { get; set; }

        [ForeignKey("PlayerId")]
        public player players { get; set; }
    }
}
