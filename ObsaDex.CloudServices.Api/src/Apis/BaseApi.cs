/*
 * Shared base for API clients: it holds the token provider, the config and a version path. On
 * first use it lazily builds a single RestClient per instance, aimed at the config's BaseUrl
 * combined with that path. The client gets an OAuth authenticator only when needsAuth is true. A
 * client can be injected through the RestClient setter instead, but only before one exists.
 */
using System;
using RestSharp;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.CloudServices.Api.RestSharp;

namespace ObsaDex.CloudServices.Api.Apis
{
    public abstract class BaseApi
    {
        protected IOauth2AccessTokenProvider _accessTokenProvider;
        protected ApiConfig _config;

        private readonly string _apiVersionPath;
        private readonly bool _needsAuthentication;

        private IRestClient _restClient;

        protected BaseApi(IOauth2AccessTokenProvider accessTokenProvider, ApiConfig config, string apiVersionPath, bool needsAuth = true)
        {
            _accessTokenProvider = accessTokenProvider;
            _config = config;
            _apiVersionPath = apiVersionPath;
            _needsAuthentication = needsAuth;
        }

        internal virtual IRestClient RestClient
        {
            get { return _restClient ?? (_restClient = CreateDefaultRestClient()); }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Once a client exists, whether injected or built by a first read, any further
                // assignment throws InvalidOperationException, so injection must happen before
                // first use.
                if (_restClient != null)
                {
                    throw new InvalidOperationException();
                }
                _restClient = value;
            }
        }

        private IRestClient CreateDefaultRestClient()
        {
            ObsaDexOAuthAuthenticator authenticator = _needsAuthentication ? new ObsaDexOAuthAuthenticator(_accessTokenProvider) : null;
            RestClient restClient = new RestClient(BaseApiUrl) { Authenticator = authenticator };
            return restClient;
        }

        internal virtual IRestRequest CreateRequest(string resource, Method method = Method.GET)
        {
            var request = new RestRequest(resource, method);

            return request;
        }

        private string BaseApiUrl
        {
            get
            {
                Uri baseUri = new Uri(_config.BaseUrl);
                // Uri combining lets a path that starts with "/" replace the base's path. A base
                // whose path is "/x" combined with "/v/1" keeps the scheme and host and ends with
                // path "/v/1".
                Uri versionedUri = new Uri(baseUri, _apiVersionPath);
                return versionedUri.AbsoluteUri;
            }
        }
    }
}
