/*
 * Gets and caches an OAuth2 access token for the derived providers, which only supply the first
 * fetch through GetObsaDexAccessToken and its async twin. GetAccessToken and GetAccessTokenAsync
 * keep a single cached token in _obsaDexAccessToken. The first call fills it from the subclass,
 * and later calls return it unchanged until IsExpired reports true. At that point it is replaced
 * by the result of a refresh_token grant. Every STS token response goes through
 * HandleErrorsFromResponse before ObsaDexAccessTokenHelper converts the body, so a failed request
 * surfaces as an exception rather than a token.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RestSharp;
using System.Linq;
using ObsaDex.CloudServices.Sdk.Common;
using ObsaDex.CloudServices.Sdk.Common.RestSharp;

namespace ObsaDex.CloudServices.Api.OAuth
{
    /// <summary>
    /// This class contains shared functionality to get an access token. It refreshes the access token when there is a need.
    /// </summary>
    public abstract class AbstractTokenProvider : IOauth2AccessTokenProvider
    {
        protected string _clientId;
        protected string _clientSecret;
        protected string _stsBaseUrl;
        protected IEnumerable<string> _scopes;
        /// <summary>
        /// The cached token shared with derived classes. Null means none has been fetched yet, and
        /// that is what makes GetAccessToken ask the subclass instead of refreshing.
        /// </summary>
        protected ObsaDexAccessToken _obsaDexAccessToken;
        /// <summary>
        /// Relative token endpoint, "/OAuth/2/31/Token", resolved against _stsBaseUrl by each
        /// RestClient below.
        /// </summary>
        protected string _accessTokenPath = OAuthConstants.OAuthVersionPath + "Token";

        protected AbstractTokenProvider(AccessTokenRequestConfig config)
        {
            _clientId = config.ClientId;
            _clientSecret = config.ClientSecret;
            _stsBaseUrl = config.StsBaseUrl;
            _scopes = config.Scopes;
        }

        /// <summary>
        /// Sends a refresh_token grant with the refresh token of the cached token and returns the
        /// new token without storing it; GetAccessToken writes it back into the cache. With no
        /// cached token there is nothing to refresh, so null is returned.
        /// </summary>
        public ObsaDexAccessToken RefreshAccessToken()
        {
            if (_obsaDexAccessToken == null)
            {
                return null;
            }

            var request = new RestRequest(_accessTokenPath, Method.POST);
            request.AddParameter("refresh_token", _obsaDexAccessToken.RefreshToken);
            request.AddParameter("client_id", _clientId);
            request.AddParameter("client_secret", _clientSecret);
            request.AddParameter("grant_type", "refresh_token");
            // The scope parameter is left out entirely for an empty list; otherwise scopes are
            // joined with commas, so {"read", "write"} is sent as "read,write".
            if (_scopes.Any())
            {
                request.AddParameter("scope", String.Join(",", _scopes));
            }

            var client = new RestClient(_stsBaseUrl);
            var response = client.Execute(request);
            // Throws for a non-200 status or an error code in the body, so the conversion below
            // only ever sees success bodies.
            HandleErrorsFromResponse(response);
                
            var newToken = ObsaDexAccessTokenHelper.ConvertFromStsTokenResponseBody(response.Content);
            return newToken;
        }

        /// <summary>
        /// Same request as RefreshAccessToken, run asynchronously. Error checking and conversion
        /// happen in the continuation once the response arrives, and the result is again not cached
        /// here.
        /// </summary>
        public Task<ObsaDexAccessToken> RefreshAccessTokenAsync()
        {
            if (_obsaDexAccessToken == null)
            {
                return null;
            }

            var request = new RestRequest(_accessTokenPath, Method.POST);
            request.AddParameter("refresh_token", _obsaDexAccessToken.RefreshToken);
            request.AddParameter("client_id", _clientId);
            request.AddParameter("client_secret", _clientSecret);
            request.AddParameter("grant_type", "refresh_token");
            if (_scopes.Any())
            {
                request.AddParameter("scope", String.Join(",", _scopes));
            }

            var client = new RestClient(_stsBaseUrl);
            Task<IRestResponse> task = client.ExecuteTaskAsync(request);
            return task.ContinueAndPropagateExceptions(response =>
                                                       {
                                                           HandleErrorsFromResponse(response);
                                                           var newToken =
                                                               ObsaDexAccessTokenHelper.
                                                                   ConvertFromStsTokenResponseBody(
                                                                       response.Content);
                                                           return newToken;
                                                       });
        }

        protected abstract ObsaDexAccessToken GetObsaDexAccessToken();

        /// <summary>
        /// Lazy fetch with refresh on expiry. A null cache calls the subclass, an expired token is
        /// replaced through RefreshAccessToken, and a valid one is returned unchanged. The null
        /// check must come first, since IsExpired cannot be called on a null token.
        /// </summary>
        public ObsaDexAccessToken GetAccessToken()
        {
            if (_obsaDexAccessToken == null)
            {
                _obsaDexAccessToken = GetObsaDexAccessToken();
            }
            else if (_obsaDexAccessToken.IsExpired())
            {
                _obsaDexAccessToken = RefreshAccessToken();
            }
            return _obsaDexAccessToken;
        }

        protected abstract Task<ObsaDexAccessToken> GetObsaDexAccessTokenAsync();
        /// <summary>
        /// Mirrors GetAccessToken, but stores the token inside each continuation, so the cache only
        /// changes once the fetch or refresh task has produced its result.
        /// </summary>
        public Task<ObsaDexAccessToken> GetAccessTokenAsync()
        {
            if (_obsaDexAccessToken == null)
            {
                return GetObsaDexAccessTokenAsync()
                    .ContinueAndPropagateExceptions(token =>
                                                    {
                                                        _obsaDexAccessToken = token;
                                                        return token;
                                                    });
            }

            else if (_obsaDexAccessToken.IsExpired())
            {
                return RefreshAccessTokenAsync()
                    .ContinueAndPropagateExceptions(token =>
                                                    {
                                                        _obsaDexAccessToken = token;
                                                        return token;
                                                    });
            }
            
            // The cached token is still valid, so it is returned as an already completed task
            // without making a request.
            var tcs = new TaskCompletionSource<ObsaDexAccessToken>();
            tcs.SetResult(_obsaDexAccessToken);
            return tcs.Task;
        }

        /// <summary>
        /// Turns an STS token response into either a normal return or a typed exception. Any status
        /// other than 200 OK fails at once; a 200 body is then parsed for an error code, and only a
        /// body without a recognised code passes. The email argument only feeds the
        /// invalid-credentials message, and callers that omit it get empty quotes there.
        /// </summary>
        protected static void HandleErrorsFromResponse(IRestResponse response, string email = null)
        {
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                throw new UnexpectedServerResponseException(response.ToErrorString(), response);
            }

            var error = AccessTokenErrorResponse.Parse(response.Content);
                
            if (error.Error == AccessTokenError.NotSet)
            {
                return;
            }

            // invalid_request is split by its detail: bad user credentials, bad scope, or anything
            // else, which is reported with the whole parsed error serialised to JSON.
            if (error.Error == AccessTokenError.InvalidRequest)
            {
                if (error.ErrorDetail == AccessTokenErrorDetail.InvalidCredentials)
                {
                    throw new AuthenticationFailedException(string.Format("Authentication failed for user '{0}'. Username or password was invalid.", email));
                }

                if (error.ErrorDetail == AccessTokenErrorDetail.InvalidScope)
                {
                    throw new InvalidScopeException("Requested scope was incorrect.");
                }

                throw new UnexpectedServerResponseException(
                                                            string.Format(
                                                                          "Something unexpected went wrong with Access Token request. Response information: {0}",
                                                                          Newtonsoft.Json.JsonConvert.SerializeObject(
                                                                                                                      error)),
                                                            response);
            }
            if (error.Error == AccessTokenError.InvalidClient)
            {
                throw new InvalidClientException("Client id or secret was invalid");
            }

            if (error.Error == AccessTokenError.InvalidGrant)
            {
                throw new InvalidGrantException("Requested scope was invalid");
            }

            throw new UnexpectedServerResponseException("Something unexpected went wrong with Access Token request." + response.ToErrorString(), response);
        }
    }
}
