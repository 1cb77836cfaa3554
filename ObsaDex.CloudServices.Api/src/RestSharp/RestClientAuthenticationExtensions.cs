/*
 * Does the job of ObsaDexOAuthAuthenticator for asynchronous calls. The token is awaited from the
 * provider's async method rather than fetched inside RestSharp's synchronous authenticator hook.
 * It is set with the same SetBearerToken, and only then is the request executed, chained as one
 * task.
 */
using System.Threading.Tasks;
using global::RestSharp;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.RestSharp
{
    public static class RestClientAuthenticationExtensions
    {
        /// <summary>
        /// Gets the provider's token without blocking, puts it on the request as a bearer header,
        /// then executes the request. Without a provider the request is sent as it is.
        /// </summary>
        public static Task<IRestResponse> AuthenticateAndExecuteTaskAsync(this IRestClient client, IRestRequest request, IOauth2AccessTokenProvider accessTokenProvider)
        {
            // Chaining an execute onto the authentication task gives a task of a task; Unwrap
            // flattens it into one task that completes with the response.
            return Authenticate(request, accessTokenProvider)
                .ContinueAndPropagateExceptions(authenticated => client.ExecuteTaskAsync(authenticated))
                .Unwrap();
        }

        /// <summary>
        /// Same chain as the untyped overload, but RestSharp deserializes the response to T.
        /// </summary>
        public static Task<IRestResponse<T>> AuthenticateAndExecuteTaskAsync<T>(this IRestClient client, IRestRequest request, IOauth2AccessTokenProvider accessTokenProvider)
        {
            return Authenticate(request, accessTokenProvider)
                .ContinueAndPropagateExceptions(authenticated => client.ExecuteTaskAsync<T>(authenticated))
                .Unwrap();
        }

        private static Task<IRestRequest> Authenticate(IRestRequest request, IOauth2AccessTokenProvider accessTokenProvider)
        {
            // With no provider, an already completed task lets the execute step follow without
            // waiting.
            if (accessTokenProvider == null)
            {
                return Task.FromResult(request);
            }
            return accessTokenProvider.GetAccessTokenAsync().ContinueAndPropagateExceptions(token =>
                                                                                           {
                                                                                               // The header goes onto the very request object the
                                                                                               // caller passed, and that object is handed on to
                                                                                               // execute.
                                                                                               ObsaDexOAuthAuthenticator.SetBearerToken(request, token);
                                                                                               return request;
                                                                                           });
        }
    }
}
