/*
 * One playlist category with cover file name and location, an optional id, a kind and a name.
 * Required and MinLength(1) make validation reject a null or empty name or cover file name.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TelleRo.WebApi.Data.PlaylistCategories.Models
{
    public class PlaylistCategoryModel
    {
        [Required, MinLength(1)]
        public string CoverFileName { get; set; }

        public Uri CoverLocation { get; set; }

        public int? Id { get; set; }

        public PlaylistCategoryKind Kind { get; set; }

        [Required, MinLength(1)]
        public string Name { get; set; }
    }
}
