using System;

namespace TelleRo.Cms.EF.Entities
{
    public static class CopyRightEnumHelper
    {
        public static Guid EnumToGuid(CopyrightEnum copyright)
        {
            switch (copyright)
            {
                case CopyrightEnum.Child:
                    return new Guid("0c3a4a2e-6f1b-4a39-9d5e-1b7c2f0a0001");
                case CopyrightEnum.Entscheider:
                    return new Guid("0c3a4a2e-6f1b-4a39-9d5e-1b7c2f0a0002");
                case CopyrightEnum.Mankeel:
                    return new Guid("0c3a4a2e-6f1b-4a39-9d5e-1b7c2f0a0003");
                // Orbital has no case of its own and lands here, as does any integer cast to the
                // enum that names no member.
                default:
                    return new Guid("0c3a4a2e-6f1b-4a39-9d5e-1b7c2f0a0004");
            }
        }
    }
}
