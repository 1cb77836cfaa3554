/*
 * Requests sign-in tokens from the STS for a client that already holds an access token provider.
 * The class is its own RestSharp authenticator, so every request sent through its client first
 * gets a Bearer header from the provider, which may fetch or refresh that token. Each public
 * method posts to SignInToken, optionally marked as domain restricted. Only 201 Created counts as
 * success, and the deserialised token is returned.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using RestSharp;
using RestSharp.Authenticators;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.OAuth
{
    public class SignInTokenApi : ISignInTokenApi, IAuthenticator
    {
        private const string SignInTokenPath = "SignInToken";
        private readonly IOauth2AccessTokenProvider _accessTokenProvider;
        private readonly RestClient _restClient;

        public SignInTokenApi(IOauth2AccessTokenProvider accesstokenProvider, string stsBaseUrl)
        {
            _accessTokenProvider = accesstokenProvider;
            // The base address is the STS URL followed by "/OAuth/2/31/", so the SignInToken
            // resource resolves under the versioned OAuth path.
            _restClient = new RestClient(stsBaseUrl + OAuthConstants.OAuthVersionPath){ Authenticator = this };
        }

        public ObsaDexSignInToken GetSignInToken()
        {
            // DateFormat "r" is the RFC 1123 pattern used when deserialising dates in the response
            // into ObsaDexSignInToken.
            var request = new RestRequest { Resource = SignInTokenPath, Method = Method.POST, DateFormat = "r" };

            IRestResponse<ObsaDexSignInToken> response = _restClient.Execute<ObsaDexSignInToken>(request);
            HandleErrorsFromResponse(response);

            return response.Data;
        }

        public Task<ObsaDexSignInToken> GetSignInTokenAsync()
        {
            var request = new RestRequest { Resource = SignInTokenPath, Method = Method.POST, DateFormat = "r" };

            var task = _restClient.ExecuteTaskAsync<ObsaDexSignInToken>(request);
            return task.ContinueAndPropagateExceptions(response =>
                {
                    HandleErrorsFromResponse(response);
                    return response.Data;
                });
        }

        /// <summary>
        /// Same as the overload below with an empty restriction. The whitespace check drops that
        /// restriction, so only domain_restricted_session is sent.
        /// </summary>
        public ObsaDexSignInToken GetDomainRestrictedSigninToken()
        {
            return GetDomainRestrictedSigninToken(String.Empty);
        }

        public Task<ObsaDexSignInToken> GetDomainRestrictedSigninTokenAsync()
        {
            return GetDomainRestrictedSigninTokenAsync(String.Empty);
        }

        public ObsaDexSignInToken GetDomainRestrictedSigninToken(string sessionAuthorizationRestriction)
        {
            var request = new RestRequest { Resource = SignInTokenPath, Method = Method.POST, DateFormat = "r" };
            // domain_restricted_session is always "true" on this path. The restriction parameter
            // is added only when it contains non-whitespace text.
            request.AddParameter("domain_restricted_session", "true");
            if (!string.IsNullOrWhiteSpace(sessionAuthorizationRestriction))
            {
                request.AddParameter("session_authorization_restriction", sessionAuthorizationRestriction);
            }

            IRestResponse<ObsaDexSignInToken> response = _restClient.Execute<ObsaDexSignInToken>(request);
            HandleErrorsFromResponse(response);

            return response.Data;
        }

        public Task<ObsaDexSignInToken> GetDomainRestrictedSigninTokenAsync(string sessionAuthorizationRestriction)
        {
            var request = new RestRequest { Resource = SignInTokenPath, Method = Method.POST, DateFormat = "r" };
            request.AddParameter("domain_restricted_session", "true");
            if (!string.IsNullOrWhiteSpace(sessionAuthorizationRestriction))
            {
                request.AddParameter("session_authorization_restriction", sessionAuthorizationRestriction);
            }

            var task = _restClient.ExecuteTaskAsync<ObsaDexSignInToken>(request);
            return task.ContinueAndPropagateExceptions(response =>
            {
                HandleErrorsFromResponse(response);
                return response.Data;
            });
        }

        /// <summary>
        /// Forbidden is checked first so that it maps to UnauthorizedException. Every other status
        /// except 201 Created, including 200 OK, becomes an UnexpectedServerResponseException
        /// carrying the response.
        /// </summary>
        protected static void HandleErrorsFromResponse(IRestResponse response)
        {
            if (response.StatusCode == HttpStatusCode.Forbidden)
            {
                throw new UnauthorizedException("Server returned a forbidden status code to SignInToken call.");
            }

            if (response.StatusCode != HttpStatusCode.Created)
            {
                throw new UnexpectedServerResponseException(String.Format("Server returned unexpected status code of {0} to SignInToken call.", response.StatusCode), response);
            }
        }

        /// <summary>
        /// RestSharp calls this for each request on _restClient. It uses the synchronous
        /// GetAccessToken even when the request itself runs asynchronously, and it adds no header
        /// at all when no provider was given.
        /// </summary>
        public void Authenticate(IRestClient client, IRestRequest request)
        {
            if (_accessTokenProvider != null)
            {
                request.AddHeader("Authorization", string.Format("Bearer {0}", _accessTokenProvider.GetAccessToken().AccessToken));
            }
        }
    }
}
