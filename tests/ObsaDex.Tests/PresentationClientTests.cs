/*
 * Exercises PresentationClient against the service at Cloud.Url. Each test builds a client, signs
 * it in one of three ways, and then checks profiles, entitlements, registration tokens, and the
 * creating, filling, reading and deleting of presentations, along with the exception each refusal
 * raises. The sync and async forms of each call are run side by side and are expected to agree. A
 * presentation is made in two steps: CreatePresentation returns an upload whose StorageClient
 * stores the video, and Complete then hands that file's id to the share. After that,
 * GetPresentation reports the file as the share's FileId.
 */
using ObsaDex.CloudServices.Api.Apis;
using ObsaDex.CloudServices.Api.Apis.Presentation;
using ObsaDex.CloudServices.Api.Apis.Presentation.Model;
using ObsaDex.CloudServices.Api.Clients.Presentation;
using ObsaDex.CloudServices.Api.Models;
using Xunit;

namespace ObsaDex.Tests
{
    public class PresentationClientTests
    {
        /// <summary>
        /// Every client gets the same configuration: the product client, its secret and a localhost
        /// callback. It carries no user, and the refusals test shows that user calls on such a
        /// client throw PresentationClientException until it is signed in.
        /// </summary>
        private static PresentationClient Client() =>
            new PresentationClient(new PresentationConfig(Cloud.Url, Cloud.Url, "product-client", "product-secret", new Uri("http://localhost/callback"), Cloud.Url));

        private static PresentationClient SignedIn()
        {
            var client = Client();
            // Signs in with Ann's email and password, which gives most tests here a client that
            // acts as Ann.
            client.ConfigureUser(Cloud.AnnEmail, Cloud.AnnPassword);
            return client;
        }

        [Fact]
        public async Task EachWayOfSigningInGivesTheUsersProfile()
        {
            var byPassword = SignedIn();
            var byId = Client();
            // This single-argument overload takes a user id instead of credentials, and the
            // profile that comes back carries that same id.
            byId.ConfigureUser("u-bob");
            var byProvider = Client();
            byProvider.ConfigureAccessTokenProvider(Cloud.Ann());

            Assert.Equal(Cloud.AnnEmail, byPassword.ValidateUserAndGetProfile().Email);
            Assert.Equal(Cloud.AnnId, (await byPassword.ValidateUserAndGetProfileAsync()).ObsaDexId);
            Assert.Equal("u-bob", byId.ValidateUserAndGetProfile().ObsaDexId);
            Assert.Equal(Cloud.AnnId, (await byProvider.ValidateUserAndGetProfileAsync()).ObsaDexId);
        }

        [Fact]
        public async Task EntitlementsAreAnsweredUnpaid()
        {
            var client = SignedIn();

            var entitlements = client.GetEntitlements(new[] { "pro", "export" });
            var entitlementsAsync = await client.GetEntitlementsAsync(new[] { "pro" });

            // Entitlements come back as a map from each requested name to a string, so "false" is
            // compared as text rather than as a bool.
            Assert.Equal("false", entitlements["pro"]);
            Assert.Equal("false", entitlements["export"]);
            Assert.Equal("false", entitlementsAsync["pro"]);
        }

        [Fact]
        public async Task RegistrationTokensCarryTheirLimits()
        {
            var client = SignedIn();
            var lifetime = TimeSpan.FromMinutes(90);

            // Each array holds the sync and the async result for the same arguments. Without
            // arguments, a token has neither a use cap nor an expiry.
            foreach (var token in new[] { client.GetRegistrationToken(), await client.GetRegistrationTokenAsync() })
            {
                Assert.False(string.IsNullOrEmpty(token.Token));
                Assert.Null(token.MaxUses);
                Assert.Null(token.ExpirationDate);
            }
            foreach (var token in new[] { client.GetRegistrationToken(lifetime), await client.GetRegistrationTokenAsync(lifetime) })
            {
                // A 90-minute lifetime should put the expiry about 90 minutes from now. The
                // 85-to-95-minute window leaves room for clock skew and test run time, and
                // ToUniversalTime keeps the comparison in UTC whatever kind the returned date has.
                Assert.InRange(token.ExpirationDate.Value.ToUniversalTime(), DateTime.UtcNow.AddMinutes(85), DateTime.UtcNow.AddMinutes(95));
                Assert.Null(token.MaxUses);
            }
            foreach (var token in new[] { client.GetRegistrationToken(3), await client.GetRegistrationTokenAsync(3) })
            {
                Assert.Equal(3, token.MaxUses);
                Assert.Null(token.ExpirationDate);
            }
            // When both limits are given, both are kept: a cap of two uses and some expiry.
            foreach (var token in new[] { client.GetRegistrationToken(lifetime, 2), await client.GetRegistrationTokenAsync(lifetime, 2) })
            {
                Assert.Equal(2, token.MaxUses);
                Assert.NotNull(token.ExpirationDate);
            }
        }

        [Fact]
        public async Task APresentationIsCreatedFilledWithItsVideoAndCompleted()
        {
            var provider = Cloud.Ann();
            var client = Client();
            client.ConfigureAccessTokenProvider(provider);

            var upload = client.CreatePresentation("My video", "public");
            // The requested privacy is echoed back in the new share.
            Assert.Equal("public", upload.Share.Privacy);
            var video = upload.StorageClient.Upload(new MemoryStream(new byte[2048]), "video.mp4");
            // Complete passes the uploaded file's id to the share, which is what makes
            // GetPresentation below report it as the share's FileId.
            upload.Complete(new MediaInfo { VideoId = video.Id, Title = "My video", DateRecorded = DateTime.UtcNow });

            Assert.Equal(video.Id, client.GetPresentation(upload.Share.Hash).Share.FileId);
            // A separate UserApi built on the same token provider checks the owner's side: the
            // video must be listed among the owned videos with the title from MediaInfo and the
            // share's hash.
            var owned = await new UserApi(provider, new ApiConfig(Cloud.Url)).GetOwnedVideosAsync(new GetOwnedVideosRequest());
            Assert.Contains(owned, m => m.Id == video.Id && m.Title == "My video" && m.Hash == upload.Share.Hash);

            var others = new[]
            {
                await client.CreatePresentationAsync("Second", "public"),
                client.CreatePresentationDefaultPrivacy("Third"),
                await client.CreatePresentationDefaultPrivacyAsync("Fourth")
            };
            // The DefaultPrivacy overloads leave privacy to the service, and the test expects it
            // to choose "private".
            Assert.Equal("private", others[1].Share.Privacy);
            var second = await others[0].StorageClient.UploadAsync(new MemoryStream(new byte[10]), "second.mp4");
            await others[0].CompleteAsync(new MediaInfo { VideoId = second.Id, Title = "Second" });
            Assert.Equal(second.Id, (await client.GetPresentationAsync(others[0].Share.Hash)).Share.FileId);
        }

        [Fact]
        public async Task DeletedPresentationsAreGone()
        {
            var client = SignedIn();
            var first = client.CreatePresentationDefaultPrivacy("To delete");
            var second = client.CreatePresentationDefaultPrivacy("To delete too");

            Assert.Equal(first.Share.Title, (await client.GetPresentationAsync(first.Share.Hash)).Share.Title);
            client.DeletePresentation(first.Share.Hash);
            await client.DeletePresentationAsync(second.Share.Hash);

            // Reading a deleted hash throws GetPresentationException rather than returning an
            // empty share.
            Assert.Throws<GetPresentationException>(() => client.GetPresentation(first.Share.Hash));
            await Assert.ThrowsAsync<GetPresentationException>(() => client.GetPresentationAsync(second.Share.Hash));
        }

        [Fact]
        public async Task PresentationClientRefusals()
        {
            var client = SignedIn();

            // A client that was never signed in is refused with PresentationClientException, both
            // for its profile and for creating a presentation.
            Assert.Throws<PresentationClientException>(() => Client().ValidateUserAndGetProfile());
            Assert.Throws<PresentationClientException>(() => Client().CreatePresentation("title", null));
            // A whitespace-only title fails as ArgumentException, unlike the service-side refusals
            // that follow.
            Assert.Throws<ArgumentException>(() => client.CreatePresentation(" ", null));
            Assert.Throws<PresentationClientException>(() => client.GetEntitlements(new string[0]));
            // The call is cast to object and never awaited, so Record.Exception only catches what
            // is thrown while the task is being built. This shows that an empty name list makes
            // GetEntitlementsAsync throw synchronously.
            Assert.IsType<PresentationClientException>(Record.Exception(() => (object)client.GetEntitlementsAsync(new string[0])));
            Assert.Throws<DeletePresentationException>(() => client.DeletePresentation("no-such-hash"));
            await Assert.ThrowsAsync<DeletePresentationException>(() => client.DeletePresentationAsync("no-such-hash"));

            var upload = client.CreatePresentationDefaultPrivacy("Never filled");
            // Completing with a file id that does not exist fails with
            // CompletePresentationFailedException, in both forms.
            Assert.Throws<CompletePresentationFailedException>(() => upload.Complete(new MediaInfo { VideoId = "no-such-file" }));
            await Assert.ThrowsAsync<CompletePresentationFailedException>(() => upload.CompleteAsync(new MediaInfo { VideoId = "no-such-file" }));

            var expired = Client();
            // With an invalid token, profile calls surface the rejection as
            // PresentationUserUnauthorizedException, while registration-token calls surface it as
            // PresentApiException.
            expired.ConfigureAccessTokenProvider(Cloud.InvalidToken());
            Assert.Throws<PresentationUserUnauthorizedException>(() => expired.ValidateUserAndGetProfile());
            await Assert.ThrowsAsync<PresentationUserUnauthorizedException>(() => expired.ValidateUserAndGetProfileAsync());
            Assert.Throws<PresentApiException>(() => expired.GetRegistrationToken());
            await Assert.ThrowsAsync<PresentApiException>(() => expired.GetRegistrationTokenAsync());
        }
    }
}
