/*
 * One row per client holding an optional advert folder id; null means none is set.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities.Entities.ClientHomeFolder
{
    public class ClientHomeFolder
    {
        [Key]
        public Guid ClientId { get; set; }

        public int? AdvertFolderId { get; set; }
    }
}
