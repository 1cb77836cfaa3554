using CloudServices;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using ObsaDex.CloudServices.Api.OAuth;

namespace ObsaDex.Tests
{
    /// <summary>
    /// Starts the stand-in cloud in-process on a free loopback port, once per test run.
    /// </summary>
    public static class Cloud
    {
        private static readonly Lazy<WebApplication> _app = new Lazy<WebApplication>(Start);

        public static string Url => _app.Value.Urls.First();

        /// <summary>
        /// The stand-in's own state, for what a caller of the library cannot see.
        /// </summary>
        public static CloudState State => _app.Value.Services.GetRequiredService<CloudState>();

        public const string AnnEmail = "ann@example.test";
        public const string AnnPassword = "ann-password";
        public const string AnnId = "u-ann";

        private static WebApplication Start()
        {
            var app = CloudApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        public static AccessTokenRequestConfig Config(params string[] scopes) =>
            ClientConfig("product-client", "product-secret", scopes);

        public static AccessTokenRequestConfig ClientConfig(string clientId, string clientSecret, params string[] scopes) =>
            new AccessTokenRequestConfig(clientId, clientSecret, Url, new Uri("http://localhost/callback"), scopes);

        /// <summary>
        /// A stored token pair that the stand-in never issued, as a caller may hold a stale one.
        /// </summary>
        public static IOauth2AccessTokenProvider InvalidToken() =>
            new ExistingTokenPairAccessTokenProvider(Config(), new ObsaDexAccessToken { AccessToken = "not-a-token", CreationTime = DateTime.UtcNow, ExpiresIn = 3600 });

        /// <summary>
        /// A provider signed in as Ann with the password grant.
        /// </summary>
        public static IOauth2AccessTokenProvider Ann(params string[] scopes) =>
            new ResourceOwnerPasswordCredentialAccessTokenProvider(Config(scopes.Length == 0 ? new[] { "tsc.default" } : scopes), AnnEmail, AnnPassword);
    }
}
