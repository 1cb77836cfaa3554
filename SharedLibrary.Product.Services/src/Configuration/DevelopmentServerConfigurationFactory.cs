/*
 * Builds an IServerConfiguration from fixed client credentials and three fixed base addresses,
 * plus a scope and user credentials captured when the factory is constructed. Each
 * MakeServerConfiguration call returns a new, separate configuration.
 */
using SharedLibrary.Product.Services.Configuration;

namespace SharedLibrary.Product.Services.Configuration
{
    public class DevelopmentServerConfigurationFactory : IServerConfigurationFactory
    {
        readonly string _scope;
        readonly string _username;
        readonly string _password;

        /// <summary>
        /// The parameterless form leaves scope, username and password null, so configurations built
        /// from it carry no scope and no user credentials.
        /// </summary>
        public DevelopmentServerConfigurationFactory()
        {
            _scope = null;
            _username = null;
            _password = null;
        }

        /// <summary>
        /// The scope is set only in this constructor, so a configuration has a scope only when a
        /// username and password were supplied.
        /// </summary>
        public DevelopmentServerConfigurationFactory(string username, string password)
        {
            _scope = "MarketplaceApi";
            _username = username;
            _password = password;
        }

        /// <summary>
        /// The redirect URL is never set here, so it stays null in the result.
        /// </summary>
        public IServerConfiguration MakeServerConfiguration()
        {
            var clientId = "YOUR DEVELOPMENT CLIENT ID";
            var clientSecret = "YOUR DEVELOPMENT CLIENT SECRET";

            var serverConfiguration = new ServerConfiguration(clientId, clientSecret, _scope);
            serverConfiguration.SetUsernameAndPassword(_username, _password);

            var apiBaseUrl = "https://devapi.example/v1/";
            var stsBaseUrl = "https://sts.example/";
            var storageBaseUrl = "https://teststorage.example/";

            serverConfiguration.SetBaseUrls(apiBaseUrl, stsBaseUrl, storageBaseUrl);

            return serverConfiguration;
        }
    }
}
