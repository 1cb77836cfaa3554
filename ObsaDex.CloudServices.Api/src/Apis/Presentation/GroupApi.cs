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

    /// <summary>
    /// Group client. Every async call maps the response status through HandleErrorResponse, so one
    /// status always yields the same exception type no matter which operation made the call.
    /// </summary>
    public class GroupApi : BaseApi, IGroupApi
    {
        public GroupApi(IOauth2AccessTokenProvider accessTokenProvider, ApiConfig config)
            : base(accessTokenProvider, config, "api/v1", needsAuth: true)
        {
        }

        /// <summary>
        /// Async versoin of GetGroupMembersAsync()
        /// </summary>
        /// <param name="groupId">You will need to look up the GroupId through the others API. groupId are typically of the form xxxx-xxxx-xxxxx</param>
        /// <exception cref="System.ArgumentException">Thrown when the cloud responds with a 422.</exception>
        /// <exception cref="EntityNotFoundException">Thrown when the cloud responds with a 400 or 404, the group was not found</exception>
        /// <exception cref="UnauthorizedUserException">Thrown when received un autorization response from cloud.</exception>
        /// <exception cref="PresentApiException">Thrown for all other failure status codes from cloud: SEE EXCEPTION MESSAGE</exception> 
        /// <returns>A task with a List of GroupMembers.</returns>
        public Task<List<GroupMember>> GetGroupMembersAsync(string groupId)
        {
            // The route starts with "/" while AddMemberToGroupAsync uses "group/..." with no
            // leading slash. Both forms are resolved against the base path set in the constructor.
            var request = new RestRequest("/group/{groupId}/members");
            request.AddUrlSegment("groupId", groupId);
            return RestClient.ExecuteTaskAsync<List<GroupMember>>(request).ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponse(response);
                return response.Data;
            });
        }

        /// <summary>
        /// Async versoin of GetGroupVideosAsync()
        /// </summary>
        /// <param name="getGroupMediaRequest">GetGroupMediaRequest object that encapsulates search parameters.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="getGroupMediaRequest"/> is null.</exception>
        /// <exception cref="System.ArgumentException">Thrown when the cloud responds with a 422.</exception>
        /// <exception cref="EntityNotFoundException">Thrown when the cloud responds with a 400 or 404, the group was not found</exception>
        /// <exception cref="UnauthorizedUserException">Thrown when received un autorization response from cloud.</exception>
        /// <exception cref="PresentApiException">Thrown for all other failure status codes from cloud: SEE EXCEPTION MESSAGE</exception> 
        /// <returns>A task with a List of MediaDetails.</returns>
        public Task<List<MediaDetails>> GetMediaAsync(GetGroupMediaRequest getGroupMediaRequest)
        {
            if (getGroupMediaRequest == null)
            {
                throw new ArgumentNullException("getGroupMediaRequest", "getGroupMediaRequest cannot be null");
            }

            var request = new RestRequest("/group/{groupId}/media");
            request.AddUrlSegment("groupId", getGroupMediaRequest.Id);

            // take is sent only when it is set, and formatted with the invariant culture so the
            // number never picks up culture-specific digits or separators.
            if (getGroupMediaRequest.Take != null)
            {
                request.AddQueryParameter(
                    "take",
                    getGroupMediaRequest.Take.Value.ToString(CultureInfo.InvariantCulture));
            }

            // A whitespace-only From is dropped here, while UserApi drops only empty strings.
            if (!string.IsNullOrWhiteSpace(getGroupMediaRequest.From))
            {
                request.AddQueryParameter("from", getGroupMediaRequest.From);
            }

            if (getGroupMediaRequest.IsDownloadable != null)
            {
                // The filter goes out as a tag match. true becomes "downloadable", false becomes
                // "notdownloadable", and null sends no filter at all.
                var tagValue = getGroupMediaRequest.IsDownloadable.Value ? "downloadable" : "notdownloadable";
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
        }

        /// <summary>
        /// Async version of AddMediaToGroupAsync()
        /// </summary>
        /// <param name="hash">The hash of the media to add to the group. Typically xxxx-xxxx-xxxx-xxxx format</param>
        /// <param name="groupId">The group the media will be added to.  Typically xxxx-xxxx-xxxx-xxxx format</param>
        /// <exception cref="System.ArgumentException">Thrown when the cloud responds with a 422, the media was not found</exception>
        /// <exception cref="EntityNotFoundException">Thrown when the cloud responds with a 400 or 404.  Typically this means the group was not found.</exception>
        /// <exception cref="UnauthorizedUserException">Thrown when received un autorization response from cloud.</exception>
        /// <exception cref="PresentApiException">Thrown for all other failure status codes from cloud: SEE EXCEPTION MESSAGE</exception>
        public Task AddMediaToGroupAsync(string hash, string groupId)
        {
            // Adding and removing media share the same /videos route; only the HTTP verb differs,
            // and the media hash travels in the JSON body.
            var request = new RestRequest("/group/{groupId}/videos", Method.PUT);
            request.AddUrlSegment("groupId", groupId);

            request.AddHeader("Accept", "application/json");
            request.RequestFormat = DataFormat.Json;
            request.AddBody(new
                {
                    hash = hash
                });

            return RestClient.ExecuteTaskAsync(request).ContinueAndPropagateExceptions(response =>
                {
                    HandleErrorResponse(response);
                    return 0;
                });
        }

        /// <summary>
        /// Async version of RemoveMediaFromGroupAsync()
        /// </summary>
        /// <param name="hash">The Media Hash identifying the media to remove. Typically xxxx-xxxx-xxxx-xxxx format</param>
        /// <param name="groupId">The Group Id identifying the group to remove the media from. Typically xxxx-xxxx-xxxx-xxxx format</param>
        /// <exception cref="System.ArgumentException">Thrown when the cloud responds with a 422, the media was not found</exception>
        /// <exception cref="EntityNotFoundException">Thrown when the cloud responds with a 400 or 404.  Typically this means the group was not found.</exception>
        /// <exception cref="UnauthorizedUserException">Thrown when received un autorization response from cloud.</exception>
        /// <exception cref="PresentApiException">Thrown for all other failure status codes from cloud: SEE EXCEPTION MESSAGE</exception>
        public Task RemoveMediaFromGroupAsync(string hash, string groupId)
        {
            var request = new RestRequest("/group/{groupId}/videos", Method.DELETE);
            request.AddUrlSegment("groupId", groupId);

            request.AddHeader("Accept", "application/json");
            request.RequestFormat = DataFormat.Json;
            request.AddBody(new
            {
                hash = hash
            });

            return RestClient.ExecuteTaskAsync(request).ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponse(response);
                return 0;
            });
        }

        /// <summary>
        /// Async version of AddMemberToGroupAsync
        /// </summary>
        /// <param name="memberEmail">The email of the person you are adding to the group.</param>
        /// <param name="role">The role the member should have: Member/Admin</param>
        /// <param name="groupId">The group Id the member will be added to. Typically xxxx-xxxx-xxxx-xxxx format</param>
        /// <exception cref="System.ArgumentException">Thrown when the cloud responds with a 422.</exception>
        /// <exception cref="EntityNotFoundException">Thrown when the cloud responds with a 400 or 404.</exception>
        /// <exception cref="UserAlreadyInGroupException">Thrown when the user already in the group.</exception>
        /// <exception cref="UnauthorizedUserException">Thrown when received un autorization response from cloud.</exception>
        /// <exception cref="PresentApiException">Thrown for all other failure status codes from cloud: SEE EXCEPTION MESSAGE</exception>       
        public Task AddMemberToGroupAsync(string memberEmail, string role, string groupId)
        {
            // groupId is formatted straight into the path without escaping, unlike the
            // AddUrlSegment calls used elsewhere.
            var request = new RestRequest(string.Format("group/{0}/members", groupId), Method.PUT);

            request.AddHeader("Accept", "application/json");
            request.RequestFormat = DataFormat.Json;
            request.AddBody(new
                {
                    emailAddress = memberEmail, 
                    role = role
                });

            var response = this.RestClient.ExecuteTaskAsync(request);
            return response.ContinueAndPropagateExceptions(t =>
                {
                    HandleErrorResponse(t);
                    return true;
                });
        }

        // ReSharper disable once SuggestBaseTypeForParameter
        private static void HandleErrorResponse(IRestResponse response)
        {
            // This check comes first because on a transport failure the StatusCode carries no
            // server answer, so mapping it would report the wrong error.
            if (response.ResponseStatus != ResponseStatus.Completed)
            {
                throw new ServiceUnavailableException("request failed from network transport error");
            }

            switch (response.StatusCode)
            {
                // 409 is assumed to mean a duplicate member for every group call, even though only
                // adding a member can cause it.
                case HttpStatusCode.Conflict:
                    throw new UserAlreadyInGroupException();

                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.Forbidden:
                    throw new UnauthorizedUserException("user is not authorized");

                // 400 and 404 are both reported as a missing group, whatever the server actually
                // rejected.
                case HttpStatusCode.BadRequest:
                case HttpStatusCode.NotFound:
                    throw new EntityNotFoundException("group was not found");

                // 422 has no named HttpStatusCode member in this framework, so the number is cast
                // in directly.
                case (HttpStatusCode)422:
                    throw new ArgumentException("media was not found");

                // Only 200 and 204 pass. Any other 2xx, such as 201, falls to the default case and
                // throws.
                case HttpStatusCode.OK:
                case HttpStatusCode.NoContent:
                    return;

                default:
                    {
                        throw new PresentApiException(
                            string.Format("request failed with status code: {0}", response.StatusCode),
                            response.ErrorException);
                    }
            }
        }
    }
}
