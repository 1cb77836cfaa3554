/*
 * Requests a token by POSTing the client id, secret, an optional user id and the scopes to the
 * token server's access token path. It then checks the response for errors and parses the JSON
 * body through ObsaDexAccessTokenHelper. The synchronous and asynchronous overrides share one
 * request builder and the same check-then-parse steps. Both use the single RestClient that the
 * constructor binds to the token server's base URL.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RestSharp;
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.OAuth
{
    /// <summary>
    /// Gets tokens with the client_credentials grant, for the client itself or acting for one
    /// ObsaDex id.
    /// </summary>
    public class ClientCredentialAccessTokenProvider : AbstractTokenProvider
    {
        /// <summary>
        /// Set once by the constructor; the one-argument constructor passes null.
        /// </summary>
        private readonly string _obsaDexId;
        protected RestClient _restClient;

        public ClientCredentialAccessTokenProvider(AccessTokenRequestConfig config)
            : this(config, null)
        {
        }

        public ClientCredentialAccessTokenProvider(AccessTokenRequestConfig config, string obsaDexId)
            : base(config)
        {
            _obsaDexId = obsaDexId;
            _restClient = new RestClient(_stsBaseUrl);
        }

        protected override ObsaDexAccessToken GetObsaDexAccessToken()
        {
            // Errors are checked before the body is parsed, so an error response is not read as a
            // token.
            var response = _restClient.Execute(GetRequest());
            HandleErrorsFromResponse(response);

            return ObsaDexAccessTokenHelper.ConvertFromStsTokenResponseBody(response.Content);
        }

        protected override Task<ObsaDexAccessToken> GetObsaDexAccessTokenAsync()
        {
            var task = _restClient.ExecuteTaskAsync(GetRequest());
            // The same error check and parse as GetObsaDexAccessToken, run once the request task
            // finishes.
            return task.ContinueAndPropagateExceptions(response =>
                                                       {
                                                           HandleErrorsFromResponse(response);
                                                           return ObsaDexAccessTokenHelper.ConvertFromStsTokenResponseBody(response.Content);
                                                       });
        }

        private RestRequest GetRequest()
        {
            // Each call builds a fresh request, so parameters never pile up across token fetches;
            // on a POST, RestSharp sends them as a form body.
            var request = new RestRequest(_accessTokenPath, Method.POST);

            request.AddParameter("grant_type", "client_credentials");
            request.AddParameter("client_id", _clientId);
            request.AddParameter("client_secret", _clientSecret);
            // With an id the token acts for that user; without one it is the client's own.
            if (!String.IsNullOrWhiteSpace(_obsaDexId))
            {
                request.AddParameter("obsadex_id", _obsaDexId);
            }
            // Scopes are joined with commas: {"a", "b"} sends scope=a,b, and an empty list sends
            // no scope parameter.
            if (_scopes.Any())
            {
                request.AddParameter("scope", String.Join(",", _scopes));
            }

            return request;
        }
    }
}
