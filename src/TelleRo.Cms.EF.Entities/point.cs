/*
 * Id is the key by EF convention; ParentId and PointTypeID are plain nullable Guids without
 * navigations, so EF relates nothing through them.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class point
    {
        public Guid Id { get; set; }

        public Guid? PointTypeID { get; set; }

        public string Name { get; set; }

        public string Number { get; set; }

        public Guid? ParentId { get; set; }
    }
}
