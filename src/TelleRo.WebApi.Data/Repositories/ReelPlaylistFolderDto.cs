/*
 * Folder record holding an id, a client id, a client-root flag, Left and Right integers, a name
 * and a depth.
 */
using System;

namespace TelleRo.WebApi.Data.Repositories
{
    public class ReelPlaylistFolderDto
    {
        public int Id { get; set; }

        public Guid ClientId { get; set; }

        public bool IsClientRoot { get; set; }

        public int Left { get; set; }

        public int Right { get; set; }

        public string Name { get; set; }

        public int Depth { get; set; }
    }
}
