/*
 * Tests the OAuth access-token providers against the token server at Cloud.Url: password,
 * authorization-code, sign-in-token, stored-pair and client-credential grants. It also tests
 * SignInTokenApi, which issues sign-in tokens for a user who is already signed in. Several tests
 * use the short-lived client. While its token is valid, the provider hands back the same object;
 * after a sleep of 1100 ms, the next call must return a different token for the same user. The
 * last test checks that each refusal from the server maps to its own exception type.
 */
using System.Net;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.OAuth;
using Xunit;

namespace ObsaDex.Tests
{
    public class SignInTests
    {
        /// <summary>
        /// Credentials for the short-lived client with the tsc.default scope. The refresh tests
        /// rely on its tokens lapsing within the 1100 ms they wait.
        /// </summary>
        private static AccessTokenRequestConfig ShortLived() =>
            Cloud.ClientConfig("short-lived-client", "short-lived-secret", "tsc.default");

        [Fact]
        public async Task PasswordGrantGivesTheUsersTokenAndRefreshesItOnceExpired()
        {
            var syncProvider = new ResourceOwnerPasswordCredentialAccessTokenProvider(ShortLived(), Cloud.AnnEmail, Cloud.AnnPassword);
            // A second provider lets the async path start from its own first token instead of the
            // sync provider's cached one.
            var asyncProvider = new ResourceOwnerPasswordCredentialAccessTokenProvider(ShortLived(), Cloud.AnnEmail, Cloud.AnnPassword);

            var first = syncProvider.GetAccessToken();
            var firstAsync = await asyncProvider.GetAccessTokenAsync();
            Assert.Equal(Cloud.AnnId, first.ObsadexId);
            Assert.Equal(Cloud.AnnId, firstAsync.ObsadexId);
            // Getting the very same object back shows that the token was cached, not fetched
            // again.
            Assert.Same(first, syncProvider.GetAccessToken());

            Thread.Sleep(1100);
            var refreshed = syncProvider.GetAccessToken();
            var refreshedAsync = await asyncProvider.GetAccessTokenAsync();

            Assert.NotEqual(first.AccessToken, refreshed.AccessToken);
            Assert.NotEqual(firstAsync.AccessToken, refreshedAsync.AccessToken);
            Assert.Equal(Cloud.AnnId, refreshed.ObsadexId);
            Assert.Equal(Cloud.AnnId, refreshedAsync.ObsadexId);
        }

        [Fact]
        public void AuthorizationCodeGivesTheUsersToken()
        {
            // GetCode plays the browser's part of the grant, and the provider then exchanges the
            // code for Ann's token.
            var provider = new SimpleAccessTokenProvider(GetCode(), Cloud.Config("tsc.default"));

            Assert.Equal(Cloud.AnnId, provider.GetAccessToken().ObsadexId);
        }

        [Fact]
        public async Task SignInTokensAreExchangedForTheSameUser()
        {
            var api = new SignInTokenApi(Cloud.Ann(), Cloud.Url);
            // Asks for two scopes; the exchanged token reports them joined by a comma in the order
            // they were requested.
            var config = Cloud.Config("tsc.default", "tsc.storage.trusted");

            var plain = api.GetSignInToken();
            Assert.True(plain.ExpirationDate > DateTime.UtcNow);
            var exchanged = new SignInTokenCredentialTokenProvider(plain.Token, config).GetAccessToken();
            Assert.Equal(Cloud.AnnId, exchanged.ObsadexId);
            Assert.Equal("tsc.default,tsc.storage.trusted", exchanged.Scope);

            // A token restricted to tsc.default limits the exchange to that scope, even though the
            // client also asks for tsc.storage.trusted. The token refreshed after the wait keeps
            // the same limit.
            var restricted = await api.GetDomainRestrictedSigninTokenAsync("tsc.default");
            var restrictedProvider = new SignInTokenCredentialTokenProvider(restricted.Token, Cloud.ClientConfig("short-lived-client", "short-lived-secret", "tsc.default", "tsc.storage.trusted"));
            var restrictedToken = await restrictedProvider.GetAccessTokenAsync();
            Assert.Equal(Cloud.AnnId, restrictedToken.ObsadexId);
            Assert.Equal("tsc.default", restrictedToken.Scope);
            await Task.Delay(1100);
            var refreshedRestricted = restrictedProvider.GetAccessToken();
            Assert.NotEqual(restrictedToken.AccessToken, refreshedRestricted.AccessToken);
            Assert.Equal("tsc.default", refreshedRestricted.Scope);

            // Every overload of both issuing methods, with and without a domain, must give a token
            // that exchanges for Ann.
            foreach (var signIn in new[] { api.GetDomainRestrictedSigninToken(), await api.GetDomainRestrictedSigninTokenAsync(), await api.GetSignInTokenAsync(), api.GetDomainRestrictedSigninToken("tsc.default") })
            {
                Assert.Equal(Cloud.AnnId, new SignInTokenCredentialTokenProvider(signIn.Token, config).GetAccessToken().ObsadexId);
            }
        }

        [Fact]
        public void AStoredPairIsUsedWhileValidAndRefreshedOnceExpired()
        {
            var stored = new ResourceOwnerPasswordCredentialAccessTokenProvider(ShortLived(), Cloud.AnnEmail, Cloud.AnnPassword).GetAccessToken();
            // Starts from a token pair obtained earlier, as if it had been loaded from storage.
            // The provider returns that pair unchanged while it is valid and yields a fresh token
            // for the same user once it lapses.
            var provider = new ExistingTokenPairAccessTokenProvider(ShortLived(), stored);

            Assert.Same(stored, provider.GetAccessToken());
            Thread.Sleep(1100);
            var refreshed = provider.GetAccessToken();

            Assert.NotEqual(stored.AccessToken, refreshed.AccessToken);
            Assert.Equal(Cloud.AnnId, refreshed.ObsadexId);
        }

        [Fact]
        public async Task ClientCredentialsGiveTheClientsOwnTokenOrOneActingForAUser()
        {
            var own = new ClientCredentialAccessTokenProvider(Cloud.Config("tsc.default")).GetAccessToken();
            // When given a user id, the client-credential grant acts for that user, so the token
            // carries u-bob's id. The client's own token carries no id at all.
            var actingForBob = await new ClientCredentialAccessTokenProvider(Cloud.Config("tsc.default"), "u-bob").GetAccessTokenAsync();

            Assert.False(string.IsNullOrEmpty(own.AccessToken));
            Assert.Null(own.ObsadexId);
            Assert.Equal("u-bob", actingForBob.ObsadexId);
        }

        [Fact]
        public async Task TheTokenServersRefusalsBecomeTheirExceptions()
        {
            var wrongPassword = new ResourceOwnerPasswordCredentialAccessTokenProvider(Cloud.Config("tsc.default"), Cloud.AnnEmail, "wrong");
            // A wrong password gives AuthenticationFailedException, and its message names the
            // email that failed.
            var failed = Assert.Throws<AuthenticationFailedException>(() => wrongPassword.GetAccessToken());
            Assert.Contains(Cloud.AnnEmail, failed.Message);
            await Assert.ThrowsAsync<AuthenticationFailedException>(() => wrongPassword.GetAccessTokenAsync());

            // A wrong client secret is told apart from a wrong user password: it raises
            // InvalidClientException instead.
            Assert.Throws<InvalidClientException>(() =>
                new ResourceOwnerPasswordCredentialAccessTokenProvider(Cloud.ClientConfig("product-client", "wrong", "tsc.default"), Cloud.AnnEmail, Cloud.AnnPassword).GetAccessToken());
            // Asking the client-credential grant for tsc.profile.trusted is refused with
            // InvalidScopeException.
            Assert.Throws<InvalidScopeException>(() =>
                new ClientCredentialAccessTokenProvider(Cloud.Config("tsc.profile.trusted")).GetAccessToken());

            // Codes are single-use: the first exchange succeeds, and a second exchange of the same
            // code throws InvalidGrantException. Sign-in tokens below follow the same rule.
            var code = GetCode();
            new SimpleAccessTokenProvider(code, Cloud.Config("tsc.default")).GetAccessToken();
            Assert.Throws<InvalidGrantException>(() => new SimpleAccessTokenProvider(code, Cloud.Config("tsc.default")).GetAccessToken());

            var signIn = new SignInTokenApi(Cloud.Ann(), Cloud.Url).GetSignInToken();
            new SignInTokenCredentialTokenProvider(signIn.Token, Cloud.Config()).GetAccessToken();
            Assert.Throws<InvalidGrantException>(() => new SignInTokenCredentialTokenProvider(signIn.Token, Cloud.Config()).GetAccessToken());

            // SignInTokenApi gets UnauthorizedException both with no provider and with a
            // client-only token that carries no user.
            Assert.Throws<UnauthorizedException>(() => new SignInTokenApi(null, Cloud.Url).GetSignInToken());
            await Assert.ThrowsAsync<UnauthorizedException>(() => new SignInTokenApi(new ClientCredentialAccessTokenProvider(Cloud.Config()), Cloud.Url).GetSignInTokenAsync());
        }

        /// <summary>
        /// The browser's part of the authorization-code grant: sign in and read the code from the
        /// redirect.
        /// </summary>
        private static string GetCode()
        {
            // Redirects are switched off so that the 302 and its Location header, which carries
            // the code, can be read instead of followed.
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            var response = http.PostAsync(Cloud.Url + "/OAuth/2/31/Authorize", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["client_id"] = "product-client",
                ["redirect_uri"] = "http://localhost/callback",
                ["username"] = Cloud.AnnEmail,
                ["password"] = Cloud.AnnPassword
            })).GetAwaiter().GetResult();
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            // The code is taken as everything after the first "code=" in the query, so it must be
            // the last query parameter.
            return response.Headers.Location.Query.Split("code=")[1];
        }
    }
}
