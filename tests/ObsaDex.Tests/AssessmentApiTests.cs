/*
 * Checks AssessmentApi against the in-process cloud that Cloud starts once for the whole run, so
 * server state is shared by every test here. Each test builds its own api and creates fresh
 * quizzes. The only shared record read is the seeded quiz "q-seeded", which is never written. Most
 * steps make a synchronous call and its async twin, and then check both results the same way.
 * Results come back through the api, except the multiplexing hint, which is read from the server's
 * own state because no response carries it.
 */
using ObsaDex.CloudServices.Api.Apis.Assessment;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.Models;
using ObsaDex.CloudServices.Sdk.Common;
using Xunit;

namespace ObsaDex.Tests
{
    public class AssessmentApiTests
    {
        /// <summary>
        /// Each call builds a new provider through Cloud.Ann() with no scopes, which falls back to
        /// "tsc.default", so every test signs in on its own.
        /// </summary>
        private static AssessmentApi Api() => new AssessmentApi(Cloud.Ann(), Cloud.Url);

        /// <summary>
        /// Only the title varies, so quizzes made by one test are told apart by title. The owner
        /// email is the one Cloud.Ann() signs in with, which is why read-backs expect Cloud.AnnId
        /// as the owner id.
        /// </summary>
        private static CreateAssessmentModel Model(string title) => new CreateAssessmentModel
        {
            Title = title,
            Email = Cloud.AnnEmail,
            StorageMediaId = "media-1",
            ShareUrl = "http://localhost/share",
            EmbedUrl = "http://localhost/embed"
        };

        /// <summary>
        /// A fixed name/value pair. The value "route-7" is what the first test expects the server
        /// to have stored on the quiz it created.
        /// </summary>
        private class Hint : IMultiplexingHint
        {
            public string GetName() => "tscmultiplexinghint";
            public string GetValue() => "route-7";
        }

        [Fact]
        public async Task CreatedQuizzesAreReadBack()
        {
            var api = Api();
            // The hint is set before any create call, so it applies to the quizzes made below.
            api.AssessmentMultiplexingHint = new Hint();

            var created = api.CreateAssessment(Model("Sync quiz"));
            var createdAsync = await api.CreateAssessmentAsync(Model("Async quiz"));

            // Building an AssessmentModel from the creation result must carry over the id and both
            // URLs unchanged.
            var model = new AssessmentModel(created);
            Assert.Equal(created.Id, model.Id);
            Assert.Equal(created.EditUrl, model.EditUrl);
            Assert.Equal(created.ResultsUrl, model.ResultsUrl);
            var read = api.GetAssessment(created.Id);
            Assert.Equal("Sync quiz", read.Title);
            Assert.Equal(Cloud.AnnId, read.ObsaDexId);
            // A quiz that was just created reads back as not yet published.
            Assert.False(read.HasBeenPublished);
            Assert.Equal("Async quiz", (await api.GetAssessmentAsync(createdAsync.Id)).Title);
            // Cloud.State is the server's own state, keyed by quiz id. It is the only way to see
            // that the hint reached the server.
            Assert.Equal("route-7", Cloud.State.Quizzes[created.Id].MultiplexingHint);
        }

        [Fact]
        public async Task OwnershipIsTransferred()
        {
            var api = Api();
            var first = api.CreateAssessment(Model("To transfer")).Id;
            var second = api.CreateAssessment(Model("To transfer async")).Id;
            // The creator can edit before the transfer. After ownership moves to "u-bob" the same
            // caller can still read the quiz, but CanEdit turns false.
            Assert.True(api.GetAssessment(first).CanEdit);

            api.TransferAssessmentOwnership(first, "u-bob");
            await api.TransferAssessmentOwnershipAsync(second, "u-cat");

            Assert.Equal("u-bob", api.GetAssessment(first).ObsaDexId);
            Assert.Equal("u-cat", api.GetAssessment(second).ObsaDexId);
            Assert.False(api.GetAssessment(first).CanEdit);
        }

        [Fact]
        public async Task DeletingAgainAnswersFalse()
        {
            var api = Api();
            var first = api.CreateAssessment(Model("To delete")).Id;
            var second = api.CreateAssessment(Model("To delete async")).Id;

            // The first delete answers true whichever flag is passed. Deleting the same id again
            // answers false. An id that never existed throws AssessmentNotFoundException instead
            // of answering false.
            Assert.True(api.DeleteAssessment(first, true));
            Assert.True(await api.DeleteAssessmentAsync(second, false));
            Assert.False(api.DeleteAssessment(first, false));
            Assert.False(await api.DeleteAssessmentAsync(second, true));
            Assert.Throws<AssessmentNotFoundException>(() => api.DeleteAssessment("never-existed", true));
            await Assert.ThrowsAsync<AssessmentNotFoundException>(() => api.DeleteAssessmentAsync("never-existed", true));
        }

        [Fact]
        public async Task TheSeededQuizsResponsesAndAnalytics()
        {
            var api = Api();

            // The sync and async results go into one array, so both pass through the same
            // assertions.
            foreach (var responses in new[] { api.GetAssessmentResponses("q-seeded"), await api.GetAssessmentResponsesAsync("q-seeded") })
            {
                // Grades come back in stored order: 0.5 then 1.0 for the signed-in user's email,
                // and 0.75 for "u-bob". GetIdentifiers lists the two emails in that same order.
                Assert.Equal(new[] { 0.5, 1.0 }, responses.GetResponsesByEmail(Cloud.AnnEmail).Select(i => i.Grade));
                Assert.Equal(new[] { 0.75 }, responses.GetResponsesByObsaDexId("u-bob").Select(i => i.Grade));
                Assert.Equal(new[] { Cloud.AnnEmail, "bob@example.test" }, responses.GetIdentifiers());
            }
            foreach (var report in new[] { api.GetAnalyticsReport("q-seeded"), await api.GetAnalyticsReportAsync("q-seeded") })
            {
                // Only the first user has a complete view, while both users have some view. The
                // media duration is five minutes.
                Assert.Equal(new[] { Cloud.AnnId }, report.UsersWithCompleteView.Select(v => v.ObsaDexId));
                Assert.Equal(new[] { Cloud.AnnId, "u-bob" }, report.UsersWithAnyView.Select(v => v.ObsaDexId));
                Assert.Equal(TimeSpan.FromMinutes(5), report.MediaDuration);
            }
        }

        [Fact]
        public async Task QuizRefusals()
        {
            var api = Api();
            // This token was never issued by the server. With it, reads and creates fail with
            // UnauthorizedException, while a valid token with an unknown id gets
            // AssessmentNotFoundException.
            var stale = new AssessmentApi(Cloud.InvalidToken(), Cloud.Url);

            Assert.Throws<AssessmentNotFoundException>(() => api.GetAssessment("never-existed"));
            await Assert.ThrowsAsync<AssessmentNotFoundException>(() => api.GetAnalyticsReportAsync("never-existed"));
            Assert.Throws<UnauthorizedException>(() => stale.GetAssessment("q-seeded"));
            await Assert.ThrowsAsync<UnauthorizedException>(() => stale.CreateAssessmentAsync(Model("refused")));
        }
    }
}
