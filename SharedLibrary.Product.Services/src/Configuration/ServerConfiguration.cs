/*
 * Carries what a client needs to reach its servers: client id, secret and scope, user credentials,
 * three base URLs and a redirect URL. Every property has a private setter, so values arrive only
 * through the constructor and the three Set methods, and each Set call overwrites earlier values.
 * The factories call the constructor, then SetUsernameAndPassword, then SetBaseUrls. Nothing
 * checks that these calls ran, so any value never set reads as null.
 */
using System.Runtime.CompilerServices;
using SharedLibrary.Product.Services.Configuration;

namespace SharedLibrary.Product.Services.Configuration
{
    public class ServerConfiguration : IServerConfiguration
    {
        private string _clientId;

        private string _clientSecret;

        private string _scope;

        private string _username;

        private string _password;

        private string _apiBaseUrl;

        private string _stsBaseUrl;

        private string _storageBaseUrl;

        private string _redirectUrl;

        public string ClientId
        {
            get
            {
                return _clientId;
            }
            private set
            {
                _clientId = value;
            }
        }

        public string ClientSecret
        {
            get
            {
                return _clientSecret;
            }
            private set
            {
                _clientSecret = value;
            }
        }

        public string Scope
        {
            get
            {
                return _scope;
            }
            private set
            {
                _scope = value;
            }
        }

        public string Username
        {
            get
            {
                return _username;
            }
            private set
            {
                _username = value;
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            private set
            {
                _password = value;
            }
        }

        public string ApiBaseUrl
        {
            get
            {
                return _apiBaseUrl;
            }
            private set
            {
                _apiBaseUrl = value;
            }
        }

        public string StsBaseUrl
        {
            get
            {
                return _stsBaseUrl;
            }
            private set
            {
                _stsBaseUrl = value;
            }
        }

        public string StorageBaseUrl
        {
            get
            {
                return _storageBaseUrl;
            }
            private set
            {
                _storageBaseUrl = value;
            }
        }

        public string RedirectUrl
        {
            get
            {
                return _redirectUrl;
            }
            private set
            {
                _redirectUrl = value;
            }
        }

        /// <summary>
        /// Scope may be null here; the factories' parameterless constructors pass it that way.
        /// </summary>
        public ServerConfiguration(string clientId, string clientSecret, string scope)
        {
            ClientId = clientId;
            ClientSecret = clientSecret;
            Scope = scope;
        }

        /// <summary>
        /// Both values are replaced together, so passing nulls clears any earlier credentials.
        /// </summary>
        public void SetUsernameAndPassword(string username, string password)
        {
            Username = username;
            Password = password;
        }

        /// <summary>
        /// The three URLs are stored as given, without checks on format or trailing slashes.
        /// </summary>
        public void SetBaseUrls(string apiBaseUrl, string stsBaseUrl, string storageBaseUrl)
        {
            ApiBaseUrl = apiBaseUrl;
            StsBaseUrl = stsBaseUrl;
            StorageBaseUrl = storageBaseUrl;
        }

        /// <summary>
        /// The only way to set RedirectUrl; none of the factories call it, so their configurations
        /// leave it null.
        /// </summary>
        public void SetRedirectUrl(string redirectUrl)
        {
            RedirectUrl = redirectUrl;
        }
    }
}
