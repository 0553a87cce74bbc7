/*
 * Mood category with an integer key, a name and a cover file name.
 */
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class PlaylistCategoryMood
    {
        [Key]
        public int Id { get; set; }

        public string Name { get; set; }

        public string CoverFileName { get; set; }
    }
}
