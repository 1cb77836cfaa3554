namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Net;
    using System.Threading.Tasks;

    using global::RestSharp;

    using ObsaDex.CloudServices.Api.Apis.Presentation.Model;
    using ObsaDex.CloudServices.Api.OAuth;
    using ObsaDex.CloudServices.Sdk.Common;

    public class UserApi : BaseApi, IUserApi
    {
        public UserApi(IOauth2AccessTokenProvider accessTokenProvider, ApiConfig config)
            : base(accessTokenProvider, config, "api/v1", needsAuth: true)
        {
        }

        /// <summary>
        /// Sync version of GetProfileAsync(). Executes an API request to get the caller's Present profile info.
        /// </summary>
        /// <exception cref="EntityNotFoundException">Thrown when the cloud responds with a 400, the user was not found.</exception>
        /// <exception cref="UnauthorizedUserException">Thrown when received un autorization response from cloud.</exception>
        /// <exception cref="PresentApiException">Thrown for all other failure status codes from cloud: SEE EXCEPTION MESSAGE</exception>
        /// <returns>
        /// PresentProfile (Email and ObsaDexId).
        /// </returns>
        public PresentProfile GetProfile()
        {
            // Synchronous call that uses the same error mapping as the async one and returns Data
            // only after HandleErrorResponse has passed.
            var getProfileRequest = new RestRequest("/User/Profile");
            var response = RestClient.Execute<PresentProfile>(getProfileRequest);
            HandleErrorResponse(response);
            return response.Data;
        }

        /// <summary>
        /// Executes an API request to get the caller's Present profile info.
        /// </summary>
        /// <exception cref="EntityNotFoundException">Thrown when the cloud responds with a 400, the user was not found.</exception>
        /// <exception cref="UnauthorizedUserException">Thrown when received un autorization response from cloud.</exception>
        /// <exception cref="PresentApiException">Thrown for all other failure status codes from cloud: SEE EXCEPTION MESSAGE</exception>
        /// <returns>A task with caller's PresentProfile (Email and ObsaDexId).</returns>
        public Task<PresentProfile> GetProfileAsync()
        {
            var getProfileRequest = new RestRequest("/User/Profile");

            return RestClient
                .ExecuteTaskAsync<PresentProfile>(getProfileRequest)
                .ContinueAndPropagateExceptions(
                    response =>
                    {
                        HandleErrorResponse(response);
                        return response.Data;
                    });
        }

        /// <summary>
        /// Retrieves a list of MediaDetails objects.
        /// </summary>
        /// <param name="getOwnedVideosRequest">Request holding the ObsaDexId of the user who owns the media. Null, whitespace or "me" will default to caller's ObsaDex id.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="getOwnedVideosRequest"/> is null.</exception>
        /// <exception cref="EntityNotFoundException">Thrown when the cloud responds with a 400, the user was not found.</exception>
        /// <exception cref="UnauthorizedUserException">Thrown when received un autorization response from cloud.</exception>
        /// <exception cref="PresentApiException">Thrown for all other failure status codes from cloud: SEE EXCEPTION MESSAGE</exception>
        /// <returns>A task with a list of user's OWNED MediaDetail objects.</returns>
        public Task<List<MediaDetails>> GetOwnedVideosAsync(GetOwnedVideosRequest getOwnedVideosRequest)
        {
            if (getOwnedVideosRequest == null)
            {
                throw new ArgumentNullException("getOwnedVideosRequest", "getOwnedVideosRequest cannot be null");
            }

            // Starts with a task that simply yields the given id. It is replaced below when the
            // caller asked for their own videos.
            var task = System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    return getOwnedVideosRequest.ObsaDexId;
                });

            // "me", null, empty or whitespace all resolve to the caller's id, read from the
            // current access token. The "me" comparison is case-sensitive.
            if (getOwnedVideosRequest.ObsaDexId == "me" || string.IsNullOrWhiteSpace(getOwnedVideosRequest.ObsaDexId))
            {
                task = _accessTokenProvider.GetAccessTokenAsync().ContinueAndPropagateExceptions(token =>
                    {
                        return token.ObsadexId;
                    });
            }

            // The continuation returns a task of its own, so Unwrap is needed to flatten the
            // nested task into a single task of the result list.
            return task.ContinueAndPropagateExceptions(
                    obsaDexId =>
                        {
                            var request = new RestRequest("/user/{id}/ownedvideos");
                            request.AddUrlSegment("id", obsaDexId);

                            if (getOwnedVideosRequest.Take != null)
                            {
                                request.AddQueryParameter(
                                    "take",
                                    getOwnedVideosRequest.Take.Value.ToString(CultureInfo.InvariantCulture));
                            }

                            // Here only null or empty From is skipped; a whitespace-only From is
                            // still sent.
                            if (!string.IsNullOrEmpty(getOwnedVideosRequest.From))
                            {
                                request.AddQueryParameter(
                                    "from", 
                                    getOwnedVideosRequest.From);
                            }

                            if (getOwnedVideosRequest.IsDownloadable != null)
                            {
                                var tagValue = getOwnedVideosRequest.IsDownloadable.Value ? "downloadable" : "notdownloadable";
                                request.AddQueryParameter("matchTags", tagValue);
                            }

                            return RestClient
                                .ExecuteTaskAsync<List<MediaDetails>>(request)
                                .ContinueAndPropagateExceptions(
                                    response =>
                                    {
                                        HandleErrorResponse(response);
                                        return response.Data;
                                    });
                        })
                .Unwrap();
        }

        /// <summary>
        /// Retrieves a list GroupResponse objects. 
        /// </summary>
        /// <param name="getUserGroupsRequest">Request holding the ObsaDexId of the user whose groups the caller wants to look up. Null, whitespace or "me" will default to caller's ObsaDex id.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="getUserGroupsRequest"/> is null.</exception>
        /// <exception cref="EntityNotFoundException">Thrown when the cloud responds with a 400, the user was not found.</exception>
        /// <exception cref="UnauthorizedUserException">Thrown when received un autorization response from cloud.</exception>
        /// <exception cref="PresentApiException">Thrown for all other failure status codes from cloud: SEE EXCEPTION MESSAGE</exception>
        /// <returns>A task with a list of user's GroupResponse objects.</returns>
        public Task<List<GroupResponse>> GetGroupsAsync(GetUserGroupsRequest getUserGroupsRequest)
        {
            if (getUserGroupsRequest == null)
            {
                throw new ArgumentNullException("getUserGroupsRequest", "getUserGroupsRequest cannot be null");
            }

            // Follows the same pattern of resolving the id first as GetOwnedVideosAsync.
            var task = System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                return getUserGroupsRequest.ObsaDexId;
            });

            if (getUserGroupsRequest.ObsaDexId == "me" || string.IsNullOrWhiteSpace(getUserGroupsRequest.ObsaDexId))
            {
                task = _accessTokenProvider.GetAccessTokenAsync().ContinueAndPropagateExceptions(token =>
                {
                    return token.ObsadexId;
                });
            }

            return task.ContinueAndPropagateExceptions(
                    obsaDexId =>
                    {
                        var request = new RestRequest("/user/{id}/groups");
                        request.AddUrlSegment("id", obsaDexId);

                        if (getUserGroupsRequest.Take != null)
                        {
                            request.AddQueryParameter(
                                "take",
                                getUserGroupsRequest.Take.Value.ToString(CultureInfo.InvariantCulture));
                        }

                        if (!string.IsNullOrEmpty(getUserGroupsRequest.From))
                        {
                            request.AddQueryParameter(
                                "from",
                                getUserGroupsRequest.From);
                        }

                        return RestClient.ExecuteTaskAsync<List<GroupResponse>>(request)
                            .ContinueAndPropagateExceptions(
                                response =>
                                {
                                    HandleErrorResponse(response);
                                    return response.Data;
                                });
                    })
                .Unwrap();
        }
        
        /// <summary>
        /// Checks run in order: transport failure, then 401, then 400, then anything other than
        /// 200, and finally any deserialization error. For example, a 200 reply with an unparseable
        /// body throws at the last step with the parse error as its inner exception.
        /// </summary>
        private static void HandleErrorResponse(IRestResponse response)
        {
            if (response.ResponseStatus != ResponseStatus.Completed)
            {
                throw new ServiceUnavailableException("request failed from network transport error");
            }

            // Unlike GroupApi, a 403 is not treated as an authorization failure here; it falls
            // through to the generic PresentApiException.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedUserException("user is not authorized");
            }

            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                throw new EntityNotFoundException("user was not found");
            }

            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new PresentApiException(
                    string.Format("request failed with status code: {0}", response.StatusCode));
            }

            if (response.ErrorException != null)
            {
                throw new PresentApiException("request failed with exception: (see inner exception)", response.ErrorException);
            }
        }
    }
}
