using System;

namespace TelleRo.Cms.Core.Models
{
    public static class PlaylistCopyrightTypes
    {
        /// <summary>
        /// Written in upper-case hex unlike the rest; Guid.Parse ignores case, so it still equals a
        /// lower-case spelling of the same id.
        /// </summary>
        public static readonly Guid User = Guid.Parse("52140BF7-83FD-4C55-80E2-BA9AB9E9CAA1");
        public static readonly Guid RaoVois = Guid.Parse("5d0b7d0c-2f3c-4c1e-9a51-6e3b0a7c0001");
        public static readonly Guid UserCopyOfRaoVois = Guid.Parse("5d0b7d0c-2f3c-4c1e-9a51-6e3b0a7c0002");
        public static readonly Guid IxteNia = Guid.Parse("5d0b7d0c-2f3c-4c1e-9a51-6e3b0a7c0003");
        public static readonly Guid IxteNiaRoyalityFree = Guid.Parse("5d0b7d0c-2f3c-4c1e-9a51-6e3b0a7c0004");
        public static readonly Guid TelleRo = Guid.Parse("5d0b7d0c-2f3c-4c1e-9a51-6e3b0a7c0005");
        public static readonly Guid UserCopyOfTelleRo = Guid.Parse("5d0b7d0c-2f3c-4c1e-9a51-6e3b0a7c0006");
        public static readonly Guid TelleRoPlus = Guid.Parse("5d0b7d0c-2f3c-4c1e-9a51-6e3b0a7c0007");
        public static readonly Guid UserCopyOfTelleRoPlus = Guid.Parse("5d0b7d0c-2f3c-4c1e-9a51-6e3b0a7c0008");
        public static readonly Guid Brasalin = Guid.Parse("5d0b7d0c-2f3c-4c1e-9a51-6e3b0a7c0009");
        public static readonly Guid Soltavex = Guid.Parse("5d0b7d0c-2f3c-4c1e-9a51-6e3b0a7c000a");
        public static readonly Guid UserCopyOfTelleRoPremium = Guid.Parse("5d0b7d0c-2f3c-4c1e-9a51-6e3b0a7c000b");
    }
}
