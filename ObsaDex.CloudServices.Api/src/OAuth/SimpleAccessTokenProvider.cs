/*
 * Gets the first access token through the OAuth2 authorization code grant, sending the code with
 * the client id, secret and redirect URI; later refreshes go through AbstractTokenProvider. The
 * code is kept in a field and cleared after a successful exchange. Both the sync and async paths
 * build their request with GetRequest and send it on the client created in the constructor.
 */
using System;
using System.Threading.Tasks;
using RestSharp;
using System.Linq;
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.OAuth
{
    public class SimpleAccessTokenProvider : AbstractTokenProvider
    {
        /// <summary>
        /// Redirect URI taken from the config and sent with the code exchange as its absolute URI
        /// string.
        /// </summary>
        protected readonly Uri _redirectUrl;
        protected RestClient _restClient;
        private string _authCode;

        public SimpleAccessTokenProvider(string authCode, AccessTokenRequestConfig config)
            : base(config)
        {
            _authCode = authCode;
            _redirectUrl = config.RedirectUri;
            _restClient = new RestClient(_stsBaseUrl);
        }

        /// <summary>
        /// Exchanges the given code without touching _authCode or the cached token, leaving both
        /// for the caller to manage.
        /// </summary>
        protected ObsaDexAccessToken GetObsaDexAccessTokenWithAuthCode(string authCode)
        {
            var request = GetRequest(authCode);

            var response = _restClient.Execute(request);
            HandleErrorsFromResponse(response);

            var token = ObsaDexAccessTokenHelper.ConvertFromStsTokenResponseBody(response.Content);
            return token;
        }

        protected Task<ObsaDexAccessToken> GetObsaDexAccessTokenWithAuthCodeAsync(string authCode)
        {
            var request = GetRequest(authCode);

            var task = _restClient.ExecuteTaskAsync(request);
            return task.ContinueAndPropagateExceptions(response =>
                                                       {
                                                           HandleErrorsFromResponse(response);
                                                           var token =
                                                               ObsaDexAccessTokenHelper.
                                                                   ConvertFromStsTokenResponseBody(
                                                                       response.Content);
                                                           return token;
                                                       });
        }

        private RestRequest GetRequest(string authCode)
        {
            var request = new RestRequest(_accessTokenPath, Method.POST);

            request.AddParameter("code", authCode);
            request.AddParameter("client_id", _clientId);
            request.AddParameter("client_secret", _clientSecret);
            request.AddParameter("grant_type", "authorization_code");
            // The authorization code grant requires this to match the redirect URI used when the
            // code was issued. AbsoluteUri gives its full escaped form.
            request.AddParameter("redirect_uri", _redirectUrl.AbsoluteUri);
            if (_scopes.Any())
            {
                request.AddParameter("scope", String.Join(",", _scopes));
            }

            return request;
        }

        protected override ObsaDexAccessToken GetObsaDexAccessToken()
        {
            var token = GetObsaDexAccessTokenWithAuthCode(_authCode);
            // If the exchange throws, this is skipped and the code stays set. Once the exchange
            // succeeds the code is dropped, since an authorization code can only be redeemed once.
            _authCode = null;
            return token;
        }

        /// <summary>
        /// Like GetObsaDexAccessToken, the code is cleared only once the async exchange succeeds.
        /// </summary>
        protected override System.Threading.Tasks.Task<ObsaDexAccessToken> GetObsaDexAccessTokenAsync()
        {
            var task = GetObsaDexAccessTokenWithAuthCodeAsync(_authCode);
            return task.ContinueAndPropagateExceptions(token =>
                                                       {
                                                           _authCode = null;
                                                           return token;
                                                       });
        }
    }
}
