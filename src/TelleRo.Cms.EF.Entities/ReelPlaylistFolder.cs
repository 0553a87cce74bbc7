/*
 * Client folder with a name, a client-root flag and Left and Right integers; nothing here enforces
 * an order between them.
 */
using System;

namespace TelleRo.Cms.EF.Entities
{
    public class ReelPlaylistFolder
    {
        public int Id { get; set; }

        public Guid ClientId { get; set; }

        public string Name { get; set; }

        public bool IsClientRoot { get; set; }

        public int Left { get; set; }

        public int Right { get; set; }
    }
}
