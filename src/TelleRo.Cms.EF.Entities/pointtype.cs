/*
 * Id is the key by EF convention, paired with a ControlType string.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class pointtype
    {
        public Guid Id { get; set; }

        public string ControlType { get; set; }
    }
}
