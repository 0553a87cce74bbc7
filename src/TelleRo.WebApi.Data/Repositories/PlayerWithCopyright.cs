using TelleRo.Cms.EF.Entities;

namespace TelleRo.WebApi.Data.Repositories
{
    public class PlayerWithCopyright
    {
        public copyright_type_groups Copyright { get; set; }
        public player Player { get; set; }
    }
}
