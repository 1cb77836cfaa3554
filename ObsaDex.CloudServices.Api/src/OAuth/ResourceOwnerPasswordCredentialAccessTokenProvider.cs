/*
 * Fetches the first access token with the OAuth2 password grant, sending the user's email and
 * password along with the client credentials; refreshing afterwards is left to
 * AbstractTokenProvider. The sync and async paths build the same request through GetRequest and
 * use the one RestClient created in the constructor.
 */
using System.Threading.Tasks;
using RestSharp;
using System;
using System.Linq;
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.OAuth
{
    public class ResourceOwnerPasswordCredentialAccessTokenProvider : AbstractTokenProvider
    {
        private readonly string _email;
        private readonly string _password;
        /// <summary>
        /// Internal and writable, so code in the same assembly can replace the client used for the
        /// password grant. Refresh requests in the base class build their own client.
        /// </summary>
        internal IRestClient _restClient;

        public ResourceOwnerPasswordCredentialAccessTokenProvider(AccessTokenRequestConfig config, string email,
            string password)
            : base(config)
        {
            _email = email;
            _password = password;
            _restClient = new RestClient(_stsBaseUrl);
        }

        protected override ObsaDexAccessToken GetObsaDexAccessToken()
        {
            var request = GetRequest();

            IRestResponse response = _restClient.Execute(request);
            // Passing the email lets an invalid-credentials error name the user in its message.
            HandleErrorsFromResponse(response, _email);

            ObsaDexAccessToken token = ObsaDexAccessTokenHelper.ConvertFromStsTokenResponseBody(response.Content);
            return token;
        }

        protected override Task<ObsaDexAccessToken> GetObsaDexAccessTokenAsync()
        {
            Task<IRestResponse> task = _restClient.ExecuteTaskAsync(GetRequest());
            return task.ContinueAndPropagateExceptions(response =>
                                                       {
                                                           HandleErrorsFromResponse(response, _email);
                                                           ObsaDexAccessToken token =
                                                               ObsaDexAccessTokenHelper.
                                                                   ConvertFromStsTokenResponseBody(
                                                                       response.Content);
                                                           return token;
                                                       });
        }

        private RestRequest GetRequest()
        {
            // Resets the shared path field to the same value the base class initialises it with.
            // Refresh requests read this field too.
            _accessTokenPath = OAuthConstants.OAuthVersionPath + "Token";

            var request = new RestRequest(_accessTokenPath, Method.POST);

            request.AddParameter("client_id", _clientId);
            // The secret is optional here: a null, empty or whitespace secret is left out of the
            // request instead of being sent blank.
            if (!String.IsNullOrWhiteSpace(_clientSecret))
            {
                request.AddParameter("client_secret", _clientSecret);
            }
            request.AddParameter("username", _email);
            request.AddParameter("password", _password);
            if(_scopes.Any())
            {
                request.AddParameter("scope", String.Join(",", _scopes));
            }
            request.AddParameter("grant_type", "password");

            return request;
        }
    }
}
