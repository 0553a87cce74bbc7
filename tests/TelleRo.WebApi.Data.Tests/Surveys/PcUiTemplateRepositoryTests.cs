/*
 * Tests UI templates and their links to players for one client, with a third template owned by
 * another client. Single and batch assignment, a direct add and a removal are run first. A second
 * unit of work then checks that each player ends with one template link, that the last assignment
 * wins, and that reads are limited to the given client.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Repositories;
using TelleRo.WebApi.Data.Repositories.Impl;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Surveys
{
    public class PcUiTemplateRepositoryTests
    {
        [Fact]
        public async Task TemplatesAreReadAndAssignedToPlayers()
        {
            var clientId = Guid.NewGuid();
            var t = new[] { clientId, clientId, Guid.NewGuid() }.Select(x => new PcUiTemplate { ClientId = x }).ToArray();
            var p = Enumerable.Range(0, 4).Select(x => Guid.NewGuid()).ToArray();
            using (var uow = Db.NewUnitOfWork())
            {
                IPcUiTemplateRepository templates = new PcUiTemplateRepository(uow);
                await templates.AddRangeAsync(t);
                // p0 is set to t0 and then to t1 twice. The test expects one link to t1, so a
                // later set replaces an earlier one and a repeat adds nothing.
                await templates.SetTemplateToPlayerAsync(p[0], t[0].Id);
                await templates.SetTemplateToPlayerAsync(p[0], t[1].Id);
                await templates.SetTemplateToPlayerAsync(p[0], t[1].Id);
                await templates.BatchSetTemplateToPlayerAsync(new[] { p[1], p[2] }, t[1].Id);
                // The second batch moves p1 and p2 from t1 to t0.
                await templates.BatchSetTemplateToPlayerAsync(new[] { p[1], p[2] }, t[0].Id);
                // p1 already links to t0. The final check still finds one link for p1, and p3 is
                // newly linked to t1.
                await templates.AddPlayersRangeAsync(new[]
                {
                    new PcUiTemplatePlayer { TemplateId = t[0].Id, PlayerId = p[1] },
                    new PcUiTemplatePlayer { TemplateId = t[1].Id, PlayerId = p[3] }
                });
                // The links found for p2 are deleted, so p2 has no template afterwards.
                await templates.RemovePlayersRangeAsync(await templates.GetByPlayerIdsAsync(new[] { p[2] }));
            }

            using (var uow = Db.NewUnitOfWork())
            {
                IPcUiTemplateRepository templates = new PcUiTemplateRepository(uow);
                Assert.Equal(new[] { t[0].Id, t[1].Id }, (await templates.GetByClientIdAsync(clientId)).Select(x => x.Id).OrderBy(x => x));
                Assert.Equal(t[1].Id, (await templates.GetByIdAsync(clientId, t[1].Id)).Id);
                // t2 belongs to another client, so asking for it under clientId gives null.
                Assert.Null(await templates.GetByIdAsync(clientId, t[2].Id));
                Assert.Equal(t[1].Id, (await templates.GetTemplateByPlayerIdAsync(clientId, p[0])).Id);
                // A player's template is looked up only within the given client. An unknown client
                // gives null.
                Assert.Null(await templates.GetTemplateByPlayerIdAsync(Guid.NewGuid(), p[0]));
                // Sorting by position in p makes the comparison independent of database order.
                var links = (await templates.GetByPlayerIdsAsync(p)).OrderBy(x => Array.IndexOf(p, x.PlayerId));
                Assert.Equal(new[] { (p[0], t[1].Id), (p[1], t[0].Id), (p[3], t[1].Id) }, links.Select(x => (x.PlayerId, x.TemplateId)));
                // Only p1 uses t0 once p2's link is removed.
                Assert.Equal(new[] { p[1] }, await templates.GetPlayerIdsUsingProfileByProfileIdAsync(t[0].Id));
            }
        }
    }
}
