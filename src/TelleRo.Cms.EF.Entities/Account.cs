/*
 * Account entity keyed by the Account column, mapped to Account1 because C# forbids a member named
 * like its class.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class Account
    {
        [Key, Column("Account")]
        public string Account1 { get; set; }

        public string Name { get; set; }
    }
}
