/*
 * Exchanges a one-time sign-in token for the first access token using a signin_token grant; after
 * that, AbstractTokenProvider refreshes with the refresh token as usual. The sign-in token is held
 * in a field and cleared once an exchange returns a token. The sync and async paths share
 * GetRequest and the client made in the constructor.
 */
using System.Threading.Tasks;
using RestSharp;
using System;
using System.Linq;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.OAuth
{
    public class SignInTokenCredentialTokenProvider : AbstractTokenProvider
    {
        protected RestClient _restClient;
        private string _signInToken;

        public SignInTokenCredentialTokenProvider(string signInToken, AccessTokenRequestConfig config)
            : base(config)
        {
            _signInToken = signInToken;
            _restClient = new RestClient(_stsBaseUrl);
        }

        /// <summary>
        /// Takes the sign-in token as an argument instead of reading the field, and leaves the
        /// field untouched; clearing it is left to the overrides below.
        /// </summary>
        protected ObsaDexAccessToken GetObsaDexAccessTokenWithSignInToken(string signInToken)
        {
            var request = GetRequest(signInToken);

            var response = _restClient.Execute(request);
            HandleErrorsFromResponse(response);

            var token = ObsaDexAccessTokenHelper.ConvertFromStsTokenResponseBody(response.Content);
            return token;
        }

        protected Task<ObsaDexAccessToken> GetObsaDexAccessTokenWithSignInTokenAsync(string signInToken)
        {
            var request = GetRequest(signInToken);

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

        private RestRequest GetRequest(string signInToken)
        {
            var request = new RestRequest(_accessTokenPath, Method.POST);

            // The client id and secret are sent unconditionally here, unlike the password grant,
            // which drops a blank secret.
            request.AddParameter("grant_type", "signin_token");
            request.AddParameter("signin_token", signInToken);
            request.AddParameter("client_id", _clientId);
            request.AddParameter("client_secret", _clientSecret);
            if (_scopes.Any())
            {
                request.AddParameter("scope", String.Join(",", _scopes));
            }

            return request;
        }

        protected override ObsaDexAccessToken GetObsaDexAccessToken()
        {
            var token = GetObsaDexAccessTokenWithSignInToken(_signInToken);
            // Cleared only after the exchange returns. If the exchange throws, this line is not
            // reached and the sign-in token stays available for another attempt.
            _signInToken = null;
            return token;
        }

        protected override Task<ObsaDexAccessToken> GetObsaDexAccessTokenAsync()
        {
            var task = GetObsaDexAccessTokenWithSignInTokenAsync(_signInToken);
            return task.ContinueAndPropagateExceptions(token =>
                                                       {
                                                           // Cleared in the continuation, once the exchange
                                                           // task has produced a token.
                                                           _signInToken = null;
                                                           return token;
                                                       });
        }
    }
}
