using System.Data.Entity;
using System.Linq;
using TelleRo.Cms.EF.Entities.Entities.ClientHomeFolder;

namespace TelleRo.Cms.EF.Entities
{
    public partial class AppContext
    {
        public DbSet<PlaylistCategoryGenre> PlaylistCategoryGenres { get; set; }
        public DbSet<PlaylistCategoryMood> PlaylistCategoryMoods { get; set; }
        public DbSet<PlaylistCategoryBuisnessType> PlaylistCategoryBuisnessTypes { get; set; }
        public DbSet<specialeventsplaylists> specialeventsplaylists { get; set; }
        public DbSet<corezoneloop> corezoneloops { get; set; }
        public DbSet<corezoneloopspot> corezoneloopspots { get; set; }
        public DbSet<corezonelayout> corezonelayouts { get; set; }
        public DbSet<ReelPlaylistFolderMap> ReelPlaylistFolderMaps { get; set; }
        public DbSet<ClientHomeFolder> ClientHomeFolders { get; set; }

        internal IQueryable<PlaylistCategoriesGenrePlaylistMap> PlaylistCategoriesGenrePlaylistMaps =>
            bundles.SelectMany(b => b.PlaylistCategoriesGenres, (b, c) => new PlaylistCategoriesGenrePlaylistMap { PlaylistId = b.BundleID, GenreId = c.GenreId });

        internal IQueryable<PlaylistCategoriesMoodPlaylistMap> PlaylistCategoriesMoodPlaylistMaps =>
            bundles.SelectMany(b => b.PlaylistCategoriesMoods, (b, c) => new PlaylistCategoriesMoodPlaylistMap { PlaylistId = b.BundleID, MoodId = c.Id });

        internal IQueryable<PlaylistCategoriesBuisnessTypePlaylistMap> PlaylistCategoriesBuisnessTypePlaylistMaps =>
            bundles.SelectMany(b => b.PlaylistCategoriesBuisnessTypes, (b, c) => new PlaylistCategoriesBuisnessTypePlaylistMap { PlaylistId = b.BundleID, BuisnessTypeId = c.Id });

        private void OnPlaylistsModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Bundle>().HasMany(b => b.PlaylistCategoriesGenres).WithMany()
                .Map(m => m.ToTable("PlaylistCategoriesGenrePlaylistMap").MapLeftKey("PlaylistId").MapRightKey("GenreId"));
            modelBuilder.Entity<Bundle>().HasMany(b => b.PlaylistCategoriesMoods).WithMany()
                .Map(m => m.ToTable("PlaylistCategoriesMoodPlaylistMap").MapLeftKey("PlaylistId").MapRightKey("MoodId"));
            modelBuilder.Entity<Bundle>().HasMany(b => b.PlaylistCategoriesBuisnessTypes).WithMany()
                .Map(m => m.ToTable("PlaylistCategoriesBuisnessTypePlaylistMap").MapLeftKey("PlaylistId").MapRightKey("BuisnessTypeId"));
        }
    }
}
