using CloudServices;
using ObsaDex.CloudServices.Api.OAuth;

namespace ObsaDex.Tests
{
    /// <summary>
    /// Starts the stand-in cloud in-process on a free loopback port, once per test run.
    /// </summary>
    public static class Cloud
    {
        private static readonly Lazy<string> _url = new Lazy<string>(Start);

        public static string Url => _url.Value;

        public const string AnnEmail = "ann@example.test";
        public const string AnnPassword = "ann-password";
        public const string AnnId = "u-ann";

        private static string Start()
        {
            var app = CloudApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
            app.StartAsync().GetAwaiter().GetResult();
            return app.Urls.First();
        }

        public static AccessTokenRequestConfig Config(params string[] scopes) =>
            ClientConfig("product-client", "product-secret", scopes);

        public static AccessTokenRequestConfig ClientConfig(string clientId, string clientSecret, params string[] scopes) =>
            new AccessTokenRequestConfig(clientId, clientSecret, Url, new Uri("http://localhost/callback"), scopes);

        /// <summary>
        /// A provider signed in as Ann with the password grant.
        /// </summary>
        public static IOauth2AccessTokenProvider Ann(params string[] scopes) =>
            new ResourceOwnerPasswordCredentialAccessTokenProvider(Config(scopes.Length == 0 ? new[] { "tsc.default" } : scopes), AnnEmail, AnnPassword);
    }
}
