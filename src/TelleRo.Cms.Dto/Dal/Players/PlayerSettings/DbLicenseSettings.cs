/*
 * License of one player: Guid Key, PlayerId, holder name and email, active flag, nullable create
 * and expire times, and an int PinCode.
 */
using System;

namespace TelleRo.Cms.Dto.Dal.Players.PlayerSettings
{
    public class DbLicenseSettings
    {
        public Guid Key { get; set; }

        public Guid PlayerId { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public bool Active { get; set; }

        public DateTime? Create { get; set; }

        public DateTime? Expired { get; set; }

        public int PinCode { get; set; }
    }
}
