/*
 * Stamps every per-player update mark for one player and reads them back in a new unit of work,
 * expecting each to fall near the current UTC time. A player that was never marked gets a marks
 * object with null fields rather than a null result.
 */
using System;
using System.Threading.Tasks;
using TelleRo.WebApi.Data.Repositories;
using TelleRo.WebApi.Data.Repositories.Impl;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Updates
{
    public class UpdatesRepositoryTests
    {
        [Fact]
        public async Task MarksOfAPlayerAreReadBack()
        {
            var playerId = Guid.NewGuid();
            // Marks must fall between two seconds before the writes and two seconds after the
            // read, which gives slack on both sides of the window.
            var before = DateTime.UtcNow.AddSeconds(-2);
            using (var uow = Db.NewUnitOfWork())
            {
                IUpdatesRepository updates = new UpdatesRepository(uow);
                await updates.UpdatePcSettingsUpdatedAsync(playerId);
                await updates.UpdatePcUiTeplateUpdatedAsync(playerId);
                await updates.UpdatePlayerSettingsUpdatedAsync(playerId);
                await updates.UpdatePlaylistsUpdatedAsync(playerId);
                await updates.UpdateReelPlaylistsUpdatedAsync(playerId);
                await updates.UpdateSpecialPlaylistsUpdatedAsync(playerId);
                await updates.UpdateSurveyUpdatedAsync(playerId);
                // Marking the survey a second time checks that a repeated mark for the same player
                // goes through.
                await updates.UpdateSurveyUpdatedAsync(playerId);
                await updates.UpdatePlaylistsUpdatedAsync(Guid.NewGuid());
            }

            using (var uow = Db.NewUnitOfWork())
            {
                IUpdatesRepository updates = new UpdatesRepository(uow);
                var marks = await updates.GetPlayerUpdatesAsync(playerId);
                foreach (var mark in new[] { marks.PcSettingsUpdatedUtc, marks.PcUiTemplateUpdatedUtc, marks.PlayerSettingsUpdatedUtc,
                    marks.PlaylistsUpdatedUtc, marks.ReelPlaylistsUpdatedUtc, marks.SpecialPlaylistsUpdatedUtc, marks.SurveyUpdatedUtc })
                {
                    Assert.InRange(mark.Value, before, DateTime.UtcNow.AddSeconds(2));
                }

                // An unknown player returns a marks object whose fields are null, not a null
                // result.
                var none = await updates.GetPlayerUpdatesAsync(Guid.NewGuid());
                Assert.Null(none.PcSettingsUpdatedUtc);
                Assert.Null(none.SurveyUpdatedUtc);
            }
        }
    }
}
