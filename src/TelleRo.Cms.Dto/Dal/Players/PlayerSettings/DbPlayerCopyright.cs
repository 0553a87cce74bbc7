using System;

namespace TelleRo.Cms.Dto.Dal.Players.PlayerSettings
{
    public class DbPlayerCopyright
    {
        public Guid Id { get; set; }

        public string Title { get; set; }
    }
}
