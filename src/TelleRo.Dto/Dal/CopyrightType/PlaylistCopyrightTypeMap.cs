using System;

namespace TelleRo.Dto.Dal.CopyrightType
{
    public class PlaylistCopyrightTypeMap
    {
        public Guid PlaylistId { get; set; }

        public Guid? CopyrightTypeId { get; set; }
    }
}
