/*
 * Fetches a profile with a GET to profiles/{obsaDexId}/{profileName} and checks the status. Only
 * after the check does it deserialize the raw response text with Newtonsoft. The blocking and Task
 * forms share the request builder and the status check, so both fail with the same exception
 * types.
 */
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.CloudServices.Sdk.Common;
using ObsaDex.CloudServices.Sdk.Common.RestSharp;

namespace ObsaDex.CloudServices.Api.Apis.Profile
{
    /// <summary>
    /// Reads a user's named profile under "api/v1/profiles" of the account URL.
    /// </summary>
    public class ProfileApi : BaseApi, IProfileApi
    {
        /// <summary>
        /// Builds its own ApiConfig from the account URL alone instead of taking one, and passes a
        /// base path without a leading slash.
        /// </summary>
        public ProfileApi(IOauth2AccessTokenProvider accessTokenProvider, string accountUrl)
            : base(accessTokenProvider, new ApiConfig(accountUrl), "api/v1", true)
        {
        }

        public UserProfile GetProfile(string obsaDexId, string profileName)
        {
            // Uses the untyped Execute and deserializes Content itself, and only after
            // HandleErrorResponses has accepted a 200.
            var response = RestClient.Execute(CreateProfileRequest(obsaDexId, profileName));
            HandleErrorResponses(response);
            return JsonConvert.DeserializeObject<UserProfile>(response.Content);
        }

        public Task<UserProfile> GetProfileAsync(string obsaDexId, string profileName)
        {
            // Unlike LibraryApi's Task calls, this goes through ExecuteTaskAsync without passing
            // the token provider.
            var task = RestClient.ExecuteTaskAsync(CreateProfileRequest(obsaDexId, profileName));
            return task.ContinueAndPropagateExceptions(response =>
                                                       {
                                                           HandleErrorResponses(response);
                                                           return JsonConvert.DeserializeObject<UserProfile>(response.Content);
                                                       });
        }

        private static RestRequest CreateProfileRequest(string obsaDexId, string profileName)
        {
            // Both segments are filled as given; neither the user id nor the profile name is
            // checked for blank.
            var request = new RestRequest("profiles/{obsaDexId}/{profileName}", Method.GET);
            request.AddUrlSegment("obsaDexId", obsaDexId);
            request.AddUrlSegment("profileName", profileName);
            return request;
        }

        private static void HandleErrorResponses(IRestResponse response)
        {
            // Only a 200 passes. A 404 gives ProfileNotFoundException and a 401 gives
            // UnauthorizedException. Anything else, such as a 204 or a 500, gives
            // ProfileApiException.
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    return;
                case HttpStatusCode.NotFound:
                    throw new ProfileNotFoundException(response.ToErrorString());
                case HttpStatusCode.Unauthorized:
                    throw new UnauthorizedException(response.ToErrorString());
                default:
                    throw new ProfileApiException(response.ToErrorString());
            }
        }
    }
}
