/*
 * Tests surveys, their answers, their player assignments and answer counts, all scoped by client.
 * The first test adds, lists, reads, renames and removes surveys. It shows that assigning answers
 * replaces the earlier set and that reads and removals ignore other clients. The second test
 * assigns and unassigns players, renames an answer, records players' answers and checks the
 * per-answer counts, including an answer nobody chose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Models.Surveys;
using TelleRo.WebApi.Data.Repositories;
using TelleRo.WebApi.Data.Repositories.Impl;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Surveys
{
    public class SurveysTests
    {
        private static PcSurvey Survey(string name) =>
            new PcSurvey { Name = name, Text = name + "?", UpdatedUtc = new DateTime(2025, 1, 1) };

        private static PcSurveyAnswer[] Answers(params string[] names) =>
            names.Select(x => new PcSurveyAnswer { Name = x }).ToArray();

        [Fact]
        public async Task SurveysAreAddedListedReadUpdatedAndRemoved()
        {
            var user = new TestUser { ClientId = Guid.NewGuid() };
            var playerId = Guid.NewGuid();
            // Both surveys start with UpdatedUtc in 2025, so a refreshed timestamp after an update
            // can be detected.
            PcSurvey first = Survey("first"), second = Survey("second");
            using (var uow = Db.NewUnitOfWork())
            {
                IPcSurveyRepository surveys = new PcSurveyRepository(uow);
                await surveys.AddSurveyAsync(first, user.ClientId);
                await surveys.AddSurveyAsync(second, user.ClientId);
                await surveys.AddSurveyAsync(Survey("other"), Guid.NewGuid());
                var answers = Answers("red", "yes", "no");
                await new PcSurveyAnswerRepository(uow).AddRangeAsync(answers);
                await new PcSurveyAnswerMapRepository(uow).AssignAnswersAsync(first.Id, new[] { answers[0].Id, answers[1].Id });
                // The second assignment gives yes and no. The read below finds only those two, so
                // assigning replaces the previous answer set rather than adding to it.
                await new PcSurveyAnswerMapRepository(uow).AssignAnswersAsync(first.Id, answers.Skip(1).Select(x => x.Id).ToArray());
                await surveys.UpdatePlayersAsync(first.Id, new[] { playerId }, new Guid[0]);
                await surveys.UpdateSurveyAsync(new PcSurveyModel { Id = second.Id, Name = "renamed", Text = "new" });
                // Updating a survey id that does not exist throws KeyNotFoundException.
                await Assert.ThrowsAsync<KeyNotFoundException>(() => surveys.UpdateSurveyAsync(new PcSurveyModel { Id = -1 }));
            }

            using (var uow = Db.NewUnitOfWork())
            {
                IPcSurveyRepository surveys = new PcSurveyRepository(uow);
                var listed = (await surveys.GetListByUserAsync(user)).OrderBy(x => x.Id).ToList();
                Assert.Equal(new[] { "first", "renamed" }, listed.Select(x => x.Name));
                // The rename also sets UpdatedUtc to the current time, so it falls within the last
                // hour.
                Assert.Equal(("new", true), (listed[1].Text, listed[1].UpdatedUtc > DateTime.UtcNow.AddHours(-1)));

                var read = await surveys.GetByIdAsync(user.ClientId, first.Id, true);
                Assert.Equal(new[] { "yes", "no" }, read.Answers.OrderBy(x => x.Id).Select(x => x.Name));
                // Answers are loaded only when asked for. Otherwise Answers is null, not empty.
                Assert.Null((await surveys.GetByIdAsync(user.ClientId, first.Id)).Answers);
                Assert.Null(await surveys.GetByIdAsync(Guid.NewGuid(), first.Id));
                var ofPlayer = Assert.Single(await surveys.GetByPlayerIdAsync(playerId, true));
                Assert.Equal((first.Id, "first?", 2), (ofPlayer.Id, ofPlayer.Text, ofPlayer.Answers.Count));

                // Removing with a client that does not own the survey leaves it in place, so first
                // survives this call.
                await surveys.RemoveByIdAsync(first.Id, Guid.NewGuid());
                await surveys.RemoveByIdAsync(second.Id, user.ClientId);
                Assert.Equal(new[] { first.Id }, (await surveys.GetListByUserAsync(user)).Select(x => x.Id));
            }
        }

        [Fact]
        public async Task SurveyPlayersAnswersAndResults()
        {
            var user = new TestUser { ClientId = Guid.NewGuid() };
            // Two players belong to the user's client and the third to another client.
            var players = new[] { user.ClientId, user.ClientId, Guid.NewGuid() }
                .Select(x => new player { PlayerID = Guid.NewGuid(), ClientID = x, Name = "p" }).ToArray();
            var ids = players.Select(x => x.PlayerID).ToArray();
            var survey = Survey("results");
            var answers = Answers("a", "b", "c");
            using (var uow = Db.NewUnitOfWork())
            {
                uow.players.AddRange(players);
                IPcSurveyRepository surveys = new PcSurveyRepository(uow);
                await surveys.AddSurveyAsync(survey, user.ClientId);
                IPcSurveyAnswerRepository answerRepository = new PcSurveyAnswerRepository(uow);
                await answerRepository.AddRangeAsync(answers);
                await new PcSurveyAnswerMapRepository(uow).AssignAnswersAsync(survey.Id, answers.Select(x => x.Id).ToArray());
                await surveys.UpdatePlayersAsync(survey.Id, ids, new Guid[0]);
                // The second call passes only ids to remove, so ids[1] is dropped and ids[0] and
                // ids[2] stay assigned.
                await surveys.UpdatePlayersAsync(survey.Id, new Guid[0], new[] { ids[1] });
                // Only the given answer is renamed, from a to A.
                await answerRepository.UpdateAnswersAsync(survey.Id, new[] { new PcSurveyAnswer { Id = answers[0].Id, Name = "A" } });
                foreach (var playerId in ids)
                {
                    await surveys.SetPlayerAnswerAsync(survey.Id, answers[0].Id, playerId);
                }
                // ids[0] answers again with b after choosing a above.
                await surveys.SetPlayerAnswerAsync(survey.Id, answers[1].Id, ids[0]);
            }

            using (var uow = Db.NewUnitOfWork())
            {
                // Only assigned players of the user's client are returned. ids[1] was removed and
                // ids[2] belongs to another client.
                Assert.Equal(new[] { ids[0] }, await new PcSurveyRepository(uow).GetPlayersForSurveyAsync(user, survey.Id));
                var maps = await new PcSurveyPlayerMapRepository(uow).GetByPlayerIdsAsync(ids);
                // Player maps are read without a client filter, so ids[2] is still listed.
                Assert.Equal(new[] { ids[0], ids[2] }.OrderBy(x => x), maps.Select(x => x.PlayerId).OrderBy(x => x));

                IPcAnswerPlayerMapRepository results = new PcAnswerPlayerMapRepository(uow);
                var counts = (await results.GetSurveyResultsBySurveyIdAsync(user, survey.Id)).OrderBy(x => x.AnswerId);
                // Counts come back per answer, including c with zero, under the renamed name A.
                Assert.Equal(new[] { ("A", 2), ("b", 1), ("c", 0) }, counts.Select(x => (x.Name, x.Count)));
                // An unknown survey id yields an empty result, not an error.
                Assert.Empty(await results.GetSurveyResultsBySurveyIdAsync(user, -1));
            }
        }
    }
}
