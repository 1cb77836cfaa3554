using System;
using System.Linq;
using global::RestSharp;
using global::RestSharp.Authenticators;
using ObsaDex.CloudServices.Api.OAuth;

namespace ObsaDex.CloudServices.Api.RestSharp
{
    /// <summary>
    /// Puts the provider's access token on each request as a bearer header. Without a provider,
    /// requests go out with no Authorization header.
    /// </summary>
    public class ObsaDexOAuthAuthenticator : IAuthenticator
    {
        private readonly IOauth2AccessTokenProvider _accessTokenProvider;

        public ObsaDexOAuthAuthenticator(IOauth2AccessTokenProvider accessTokenProvider)
        {
            _accessTokenProvider = accessTokenProvider;
        }

        public void Authenticate(IRestClient client, IRestRequest request)
        {
            if (_accessTokenProvider != null)
            {
                SetBearerToken(request, _accessTokenProvider.GetAccessToken());
            }
        }

        /// <summary>
        /// Replaces any Authorization header already on the request, so exactly one is sent.
        /// </summary>
        internal static void SetBearerToken(IRestRequest request, ObsaDexAccessToken token)
        {
            var existing = request.Parameters
                                  .Where(p => p.Type == ParameterType.HttpHeader && String.Equals(p.Name, "Authorization", StringComparison.OrdinalIgnoreCase))
                                  .ToList();
            foreach (var parameter in existing)
            {
                request.Parameters.Remove(parameter);
            }
            request.AddHeader("Authorization", string.Format("Bearer {0}", token.AccessToken));
        }
    }
}
