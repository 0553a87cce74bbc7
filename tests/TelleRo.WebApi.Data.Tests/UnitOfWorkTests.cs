/*
 * Exercises the generic BaseRepository and the raw SQL path of the unit of work against the test
 * database. Each test writes in one unit of work and checks in a later one, so assertions read
 * what was stored rather than entities still held by the first. Rows get new Guid keys, which
 * keeps each run apart from other data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Repositories;
using TelleRo.WebApi.Data.Repositories.Impl;
using Xunit;

namespace TelleRo.WebApi.Data.Tests
{
    public class UnitOfWorkTests
    {
        /// <summary>
        /// Each call makes a new Guid key, so repeated runs never collide; Order starts at 1 so the
        /// raw SQL test can see it become 7.
        /// </summary>
        private static copyright_type_groups Group(string title) =>
            new copyright_type_groups { Id = Guid.NewGuid(), Title = title, Order = 1 };

        [Fact]
        public async Task BaseRepositoryAddsFindsChangesAndRemoves()
        {
            var first = Group("first");
            var more = new[] { Group("second"), Group("third"), Group("fourth") };
            // No SaveChanges is called in this block, so the checks that follow pass only if
            // AddAsync, AddRangeAsync and ChangeAsync store their work themselves.
            using (var uow = Db.NewUnitOfWork())
            {
                IRepository<copyright_type_groups> repository = new BaseRepository<copyright_type_groups>(uow);
                await repository.AddAsync(first);
                await repository.AddRangeAsync(more);

                // ChangeAsync runs the action on the row found by the given key and reports true;
                // an unknown key gives false, and a call with no key at all throws
                // ArgumentOutOfRangeException.
                Assert.True(await repository.ChangeAsync(x => x.Title = "changed", first.Id));
                Assert.False(await repository.ChangeAsync(x => x.Title = "never", Guid.NewGuid()));
                await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => repository.ChangeAsync(x => { }));
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var repository = new BaseRepository<copyright_type_groups>(uow);
                Assert.Equal("changed", (await repository.FindAsync(first.Id)).Title);
                var ids = more.Select(x => x.Id).Concat(new[] { first.Id }).ToList();
                Assert.Equal(4, repository.Count(x => ids.Contains(x.Id)));

                // Removal is checked in three forms (one entity, a list of entities, a predicate),
                // which together take out all four rows added above.
                await repository.RemoveAsync(await repository.FindAsync(first.Id));
                await repository.RemoveRangeAsync(new[] { await repository.FindAsync(more[0].Id) });
                var rest = new List<Guid> { more[1].Id, more[2].Id };
                await repository.RemoveRangeAsync(x => rest.Contains(x.Id));
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var ids = more.Select(x => x.Id).Concat(new[] { first.Id }).ToList();
                Assert.Empty(new BaseRepository<copyright_type_groups>(uow).Where(x => ids.Contains(x.Id)));
            }
        }

        [Fact]
        public async Task ExecuteAsyncBindsObjectAndDictionaryArguments()
        {
            var group = Group("raw");
            using (var uow = Db.NewUnitOfWork())
            {
                await new BaseRepository<copyright_type_groups>(uow).AddAsync(group);
                IUnitOfWork unitOfWork = uow;
                // Parameters bind by name: @Title and @Id come from the anonymous object's
                // properties, and each call reports one affected row.
                Assert.Equal(1, await unitOfWork.ExecuteAsync(
                    "UPDATE copyright_type_groups SET Title = @Title WHERE Id = @Id", new { Title = "by object", group.Id }));
                // Here the names come from dictionary keys instead; Order is a reserved SQL word,
                // hence the backtick quoting of the column.
                Assert.Equal(1, await unitOfWork.ExecuteAsync(
                    "UPDATE copyright_type_groups SET `Order` = @Order WHERE Id = @Id",
                    new Dictionary<string, object> { ["Order"] = 7, ["Id"] = group.Id }));
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var read = await new BaseRepository<copyright_type_groups>(uow).FindAsync(group.Id);
                Assert.Equal("by object", read.Title);
                Assert.Equal(7, read.Order);
            }
        }
    }
}
