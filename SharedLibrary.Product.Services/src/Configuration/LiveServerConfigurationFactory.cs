/*
 * Creates IServerConfiguration instances that pair fixed client credentials and base addresses
 * with the scope and user credentials given at construction. The steps match the other factories,
 * but the credentials and addresses differ.
 */
using SharedLibrary.Product.Services.Configuration;

namespace SharedLibrary.Product.Services.Configuration
{
    public class LiveServerConfigurationFactory : IServerConfigurationFactory
    {
        readonly string _scope;
        readonly string _username;
        readonly string _password;

        /// <summary>
        /// With no arguments, scope, username and password all stay null in every configuration
        /// this factory makes.
        /// </summary>
        public LiveServerConfigurationFactory()
        {
            _scope = null;
            _username = null;
            _password = null;
        }

        public LiveServerConfigurationFactory(string username, string password)
        {
            _scope = "MarketplaceApi";
            _username = username;
            _password = password;
        }

        /// <summary>
        /// Order matters only in that SetBaseUrls and SetUsernameAndPassword act on the object just
        /// constructed; neither reads the other's values.
        /// </summary>
        public IServerConfiguration MakeServerConfiguration()
        {
            var clientId = "YOUR PRODUCTION CLIENT ID";
            var clientSecret = "YOUR PRODUCTION CLIENT SECRET";

            var serverConfiguration = new ServerConfiguration(clientId, clientSecret, _scope);
            serverConfiguration.SetUsernameAndPassword(_username, _password);

            var apiBaseUrl = "https://api.example/v1/";
            var stsBaseUrl = "https://sts.example/";
            var storageBaseUrl = "https://storage.example/";

            serverConfiguration.SetBaseUrls(apiBaseUrl, stsBaseUrl, storageBaseUrl);

            return serverConfiguration;
        }
    }
}
