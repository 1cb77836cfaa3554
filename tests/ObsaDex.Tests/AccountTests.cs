using System.Net;
using ObsaDex.CloudServices.Api.Apis;
using ObsaDex.CloudServices.Api.Apis.Activation;
using ObsaDex.CloudServices.Api.Apis.Profile;
using ObsaDex.CloudServices.Api.Clients.Account;
using ObsaDex.CloudServices.Api.OAuth;
using Xunit;

namespace ObsaDex.Tests
{
    public class AccountTests
    {
        [Fact]
        public async Task AUsersAccountComesFromTheirDefaultProfile()
        {
            var client = new AccountClient(Cloud.Ann(), Cloud.Url);

            // The sync and async lookups use the same id, so both paths are checked against one
            // seeded account.
            var ann = client.GetUserForObsaDexId(Cloud.AnnId);
            var annAsync = await client.GetUserForObsaDexIdAsync(Cloud.AnnId);

            Assert.Equal(Cloud.AnnEmail, ann.EmailAddress);
            Assert.Equal("Ann Archer", ann.DisplayName);
            Assert.True(ann.IsActivated);
            Assert.Equal(Cloud.AnnEmail, annAsync.EmailAddress);

            // Bob is read through a client-credentials token from a client that holds
            // tsc.profile.trusted. This read succeeds, while Ann's token is refused for u-bob in
            // AccountRefusals.
            var trusted = new ClientCredentialAccessTokenProvider(Cloud.ClientConfig("trusted-client", "trusted-secret", "tsc.profile.trusted"));
            var bob = new AccountClient(trusted, Cloud.Url).GetUserForObsaDexId("u-bob");
            Assert.Equal("bob@example.test", bob.EmailAddress);
            Assert.False(bob.IsActivated);
        }

        [Fact]
        public async Task AccountRefusals()
        {
            var client = new AccountClient(Cloud.Ann(), Cloud.Url);

            Assert.Throws<ProfileApiException>(() => client.GetUserForObsaDexId("no-such-user"));
            await Assert.ThrowsAsync<ProfileApiException>(() => client.GetUserForObsaDexIdAsync("no-such-user"));
            // An unknown id surfaces as ProfileApiException with ProfileNotFoundException as its
            // inner exception, so a caller who catches the outer type can still find the cause.
            Assert.IsType<ProfileNotFoundException>(Assert.Throws<ProfileApiException>(() => client.GetUserForObsaDexId("no-such-user")).InnerException);
            // A token that the server does not accept also ends in ProfileApiException rather than
            // in a separate exception type.
            Assert.Throws<ProfileApiException>(() => new AccountClient(Cloud.InvalidToken(), Cloud.Url).GetUserForObsaDexId(Cloud.AnnId));
            // Reading another user's account with Ann's token gives AccountClientAccessException,
            // a different type from the not-found case above.
            Assert.Throws<AccountClientAccessException>(() => client.GetUserForObsaDexId("u-bob"));
        }

        [Fact]
        public async Task ActivationKeysAreAlwaysRefused()
        {
            var api = new ActivationKeyApi(Cloud.Ann(), new ApiConfig(Cloud.Url));

            // AddKey fails with UnacceptableKeyException carrying 406 NotAcceptable in both forms;
            // the other key calls only have to throw ActivationKeyApiException.
            Assert.Equal(HttpStatusCode.NotAcceptable, Assert.Throws<UnacceptableKeyException>(() => api.AddKey(Cloud.AnnId, "KEY-1")).StatusCode);
            Assert.Equal(HttpStatusCode.NotAcceptable, (await Assert.ThrowsAsync<UnacceptableKeyException>(() => api.AddKeyAsync(Cloud.AnnId, "KEY-1"))).StatusCode);
            Assert.Throws<ActivationKeyApiException>(() => api.GetKeys(Cloud.AnnId));
            Assert.Throws<ActivationKeyApiException>(() => api.GetKeyInfo(Cloud.AnnId, "KEY-1"));
            Assert.Throws<ActivationKeyApiException>(() => api.DeleteKey(Cloud.AnnId, "KEY-1"));
            await Assert.ThrowsAsync<ActivationKeyApiException>(() => api.GetKeysAsync(Cloud.AnnId));
            await Assert.ThrowsAsync<ActivationKeyApiException>(() => api.GetKeyInfoAsync(Cloud.AnnId, "KEY-1"));
            await Assert.ThrowsAsync<ActivationKeyApiException>(() => api.DeleteKeyAsync(Cloud.AnnId, "KEY-1"));

            // Blank or null ids and keys are rejected with ArgumentException, and an id of only
            // whitespace counts as blank.
            Assert.Throws<ArgumentException>(() => api.AddKey(" ", "KEY-1"));
            Assert.Throws<ArgumentException>(() => api.AddKey(Cloud.AnnId, ""));
            Assert.Throws<ArgumentException>(() => api.GetKeys(null));
        }
    }
}
