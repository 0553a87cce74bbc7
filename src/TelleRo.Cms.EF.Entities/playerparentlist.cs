/*
 * Composite key of PhpId then ParentListId, so each pair appears at most once, while one PhpId may
 * have several parent lists.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class playerparentlist
    {
        [Key, Column(Order = 0)]
        public Guid PhpId { get; set; }

        [Key, Column(Order = 1)]
        public Guid ParentListId { get; set; }
    }
}
