/*
 * Implements the library operations over RestSharp, under the base path "/api/v1". Each public
 * method builds a request through a chain of private builders: library, then destination, then
 * publish, put-file or job. The builders reject blank ids with ArgumentException before anything
 * is sent and fill the URL segments. The request then goes to Execute or ExecuteAsync, together
 * with the NotFound kind to report and the one status the call expects. Both executors pass the
 * response through HandleErrorResponses, so the blocking and Task forms map statuses to the same
 * exceptions. Only the Task form passes the inherited _accessTokenProvider to
 * AuthenticateAndExecuteTaskAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using RestSharp;
using ObsaDex.CloudServices.Api.Apis.Library.Model;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.CloudServices.Api.RestSharp;
using ObsaDex.CloudServices.Sdk.Common;
using ObsaDex.CloudServices.Sdk.Common.RestSharp;
using Method = RestSharp.Method;

namespace ObsaDex.CloudServices.Api.Apis.Library
{
    /// <summary>
    /// Every call targets one user's library under "library/{obsaDexId}". A null, empty or
    /// whitespace user id means the current user, sent as the "me" segment. A 404 is reported as
    /// the missing thing that the route names last: a job, a publish, or a destination.
    /// </summary>
    public class LibraryApi : BaseApi, ILibraryApi
    {
        /// <summary>
        /// Hands the token provider and config to BaseApi, along with the "/api/v1" path and a true
        /// flag that BaseApi interprets.
        /// </summary>
        public LibraryApi(IOauth2AccessTokenProvider accessTokenProvider, ApiConfig config)
            : base(accessTokenProvider, config, "/api/v1", true)
        {
        }

        /// <summary>
        /// GETs library/{id}/destinations. A 404 here is still reported as
        /// DestinationDoesNotExistException, even though no destination id appears in the route.
        /// </summary>
        public List<Destination> ListDestinations(string obsaDexId)
        {
            var request = CreateLibraryRequest(obsaDexId, "destinations", Method.GET);
            return Execute<List<Destination>>(request, NotFound.Destination, HttpStatusCode.OK);
        }

        public Task<List<Destination>> ListDestinationsAsync(string obsaDexId)
        {
            var request = CreateLibraryRequest(obsaDexId, "destinations", Method.GET);
            return ExecuteAsync<List<Destination>>(request, NotFound.Destination, HttpStatusCode.OK);
        }

        /// <summary>
        /// The empty suffix makes the DELETE address the destination itself. Success requires 204
        /// No Content, and the result data is discarded. true is returned only after
        /// HandleErrorResponses passes, so a failure throws and never yields false.
        /// </summary>
        public bool RemoveDestination(string obsaDexId, string destinationId)
        {
            var request = CreateDestinationRequest(obsaDexId, destinationId, "", Method.DELETE);
            Execute<object>(request, NotFound.Destination, HttpStatusCode.NoContent);
            return true;
        }

        public Task<bool> RemoveDestinationAsync(string obsaDexId, string destinationId)
        {
            var request = CreateDestinationRequest(obsaDexId, destinationId, "", Method.DELETE);
            // The continuation ignores the response and yields true once ExecuteAsync has run its
            // 204 check.
            return ExecuteAsync<object>(request, NotFound.Destination, HttpStatusCode.NoContent).ContinueAndPropagateExceptions(response => true);
        }

        /// <summary>
        /// Lists a destination's top-level publishes at destinations/{destinationId}/publishes.
        /// </summary>
        public PublishListing ListPublishes(string obsaDexId, string destinationId)
        {
            var request = CreateDestinationRequest(obsaDexId, destinationId, "/publishes", Method.GET);
            return Execute<PublishListing>(request, NotFound.Destination, HttpStatusCode.OK);
        }

        public Task<PublishListing> ListPublishesAsync(string obsaDexId, string destinationId)
        {
            var request = CreateDestinationRequest(obsaDexId, destinationId, "/publishes", Method.GET);
            return ExecuteAsync<PublishListing>(request, NotFound.Destination, HttpStatusCode.OK);
        }

        /// <summary>
        /// Lists the publishes inside a folder publish. For example, a blank user id, destination
        /// "d1" and publish "p7" give library/me/destinations/d1/publishes/p7/publishes, and a 404
        /// there becomes PublishDoesNotExistException.
        /// </summary>
        public PublishListing ListNestedPublishes(string obsaDexId, string destinationId, string publishId)
        {
            var request = CreatePublishRequest(obsaDexId, destinationId, publishId, "/publishes");
            return Execute<PublishListing>(request, NotFound.Publish, HttpStatusCode.OK);
        }

        public Task<PublishListing> ListNestedPublishesAsync(string obsaDexId, string destinationId, string publishId)
        {
            var request = CreatePublishRequest(obsaDexId, destinationId, publishId, "/publishes");
            return ExecuteAsync<PublishListing>(request, NotFound.Publish, HttpStatusCode.OK);
        }

        /// <summary>
        /// Uses the same route as ListNestedPublishes without the trailing "/publishes", so it
        /// reads the publish itself.
        /// </summary>
        public PublishDetail GetPublishDetail(string obsaDexId, string destinationId, string publishId)
        {
            var request = CreatePublishRequest(obsaDexId, destinationId, publishId, "");
            return Execute<PublishDetail>(request, NotFound.Publish, HttpStatusCode.OK);
        }

        public Task<PublishDetail> GetPublishDetailAsync(string obsaDexId, string destinationId, string publishId)
        {
            var request = CreatePublishRequest(obsaDexId, destinationId, publishId, "");
            return ExecuteAsync<PublishDetail>(request, NotFound.Publish, HttpStatusCode.OK);
        }

        /// <summary>
        /// Puts a stored file in the destination, inside the folder publish when one is given. The
        /// service accepts it with 202 and a job that makes the publish.
        /// </summary>
        public CreateJobResponse PutFileInDestination(string obsaDexId, string destinationId, string fileId, string folderPublishId)
        {
            var request = CreatePutFileRequest(obsaDexId, destinationId, fileId, folderPublishId);
            // The publish id travels in the body, not the route, but it still decides the 404
            // type. A non-blank folderPublishId reports a missing publish; a null, empty or
            // whitespace one reports a missing destination.
            return Execute<CreateJobResponse>(request, string.IsNullOrWhiteSpace(folderPublishId) ? NotFound.Destination : NotFound.Publish, HttpStatusCode.Accepted);
        }

        public Task<CreateJobResponse> PutFileInDestinationAsync(string obsaDexId, string destinationId, string fileId, string folderPublishId)
        {
            var request = CreatePutFileRequest(obsaDexId, destinationId, fileId, folderPublishId);
            return ExecuteAsync<CreateJobResponse>(request, string.IsNullOrWhiteSpace(folderPublishId) ? NotFound.Destination : NotFound.Publish, HttpStatusCode.Accepted);
        }

        /// <summary>
        /// Jobs sit directly under the user's library, so no destination id is needed or checked.
        /// </summary>
        public Job GetJob(string obsaDexId, string jobId)
        {
            return Execute<Job>(CreateJobRequest(obsaDexId, jobId), NotFound.Job, HttpStatusCode.OK);
        }

        public Task<Job> GetJobAsync(string obsaDexId, string jobId)
        {
            return ExecuteAsync<Job>(CreateJobRequest(obsaDexId, jobId), NotFound.Job, HttpStatusCode.OK);
        }

        /// <summary>
        /// Picks which does-not-exist exception HandleErrorResponses throws on a 404. Destination
        /// is also the switch's default branch.
        /// </summary>
        private enum NotFound
        {
            Destination,
            Publish,
            Job
        }

        /// <summary>
        /// Runs the request blocking on the inherited RestClient and checks the status. It returns
        /// the deserialized Data only when the status equals expected.
        /// </summary>
        private T Execute<T>(RestRequest request, NotFound notFound, HttpStatusCode expected)
        {
            var response = RestClient.Execute<T>(request);
            HandleErrorResponses(response, notFound, expected);
            return response.Data;
        }

        /// <summary>
        /// Authenticates with _accessTokenProvider and runs the request as a task. The same status
        /// check and Data read as Execute happen in the continuation once the response arrives.
        /// </summary>
        private Task<T> ExecuteAsync<T>(RestRequest request, NotFound notFound, HttpStatusCode expected)
        {
            return RestClient.AuthenticateAndExecuteTaskAsync<T>(request, _accessTokenProvider).ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponses(response, notFound, expected);
                return response.Data;
            });
        }

        /// <summary>
        /// 404 and 401 map to their own types; any other status but the expected one becomes
        /// LibraryApiException, with the status in Data as CapturesApi stores it.
        /// </summary>
        private static void HandleErrorResponses(IRestResponse response, NotFound notFound, HttpStatusCode expected)
        {
            // 404 and 401 are tested before the expected status, so they get their own exception
            // types rather than the general LibraryApiException.
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                switch (notFound)
                {
                    case NotFound.Job:
                        throw new JobDoesNotExistException(response.ToErrorString());
                    case NotFound.Publish:
                        throw new PublishDoesNotExistException(response.ToErrorString());
                    default:
                        throw new DestinationDoesNotExistException(response.ToErrorString());
                }
            }

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new Errors.UnauthorizedException(response.ToErrorString());
            }

            // Any other mismatch becomes LibraryApiException, for example a 200 on
            // RemoveDestination (which expects 204) or a 500 on any call.
            if (response.StatusCode != expected)
            {
                var exception = new LibraryApiException(response.ToErrorString());
                exception.Data["ResponseHttpStatusCode"] = response.StatusCode;
                throw exception;
            }
        }

        /// <summary>
        /// Roots every route at library/{obsaDexId}/ and marks the request as JSON. For example, id
        /// "u42" and resource "destinations" give library/u42/destinations.
        /// </summary>
        private static RestRequest CreateLibraryRequest(string obsaDexId, string resource, Method method)
        {
            var request = new RestRequest { Resource = "library/{obsaDexId}/" + resource, Method = method, RequestFormat = DataFormat.Json };
            request.AddUrlSegment("obsaDexId", string.IsNullOrWhiteSpace(obsaDexId) ? "me" : obsaDexId);
            return request;
        }

        /// <summary>
        /// Throws ArgumentException for a blank destination id before building anything. It then
        /// appends the suffix after destinations/{destinationId}; an empty suffix targets the
        /// destination itself.
        /// </summary>
        private static RestRequest CreateDestinationRequest(string obsaDexId, string destinationId, string resource, Method method)
        {
            if (string.IsNullOrWhiteSpace(destinationId))
            {
                throw new ArgumentException("The destination id cannot be null or empty", "destinationId");
            }

            var request = CreateLibraryRequest(obsaDexId, "destinations/{destinationId}" + resource, method);
            request.AddUrlSegment("destinationId", destinationId);
            return request;
        }

        /// <summary>
        /// Always builds a GET. The publish id is checked before CreateDestinationRequest checks
        /// the destination id, so a call with both ids blank reports publishId.
        /// </summary>
        private static RestRequest CreatePublishRequest(string obsaDexId, string destinationId, string publishId, string resource)
        {
            if (string.IsNullOrWhiteSpace(publishId))
            {
                throw new ArgumentException("The publish id cannot be null or empty", "publishId");
            }

            var request = CreateDestinationRequest(obsaDexId, destinationId, "/publishes/{publishId}" + resource, Method.GET);
            request.AddUrlSegment("publishId", publishId);
            return request;
        }

        /// <summary>
        /// Checks only fileId here. It POSTs to the destination's publishes collection with a JSON
        /// body holding the file id and the folder publish id, and the folder id is sent as given,
        /// even if blank.
        /// </summary>
        private static RestRequest CreatePutFileRequest(string obsaDexId, string destinationId, string fileId, string folderPublishId)
        {
            if (string.IsNullOrWhiteSpace(fileId))
            {
                throw new ArgumentException("The file id cannot be null or empty", "fileId");
            }

            var request = CreateDestinationRequest(obsaDexId, destinationId, "/publishes", Method.POST);
            request.AddJsonBody(new { ObsaDexFileId = fileId, ParentPublishId = folderPublishId });
            return request;
        }

        /// <summary>
        /// Checks jobId, then fills library/{obsaDexId}/jobs/{jobId} for a GET.
        /// </summary>
        private static RestRequest CreateJobRequest(string obsaDexId, string jobId)
        {
            if (string.IsNullOrWhiteSpace(jobId))
            {
                throw new ArgumentException("The job id cannot be null or empty", "jobId");
            }

            var request = CreateLibraryRequest(obsaDexId, "jobs/{jobId}", Method.GET);
            request.AddUrlSegment("jobId", jobId);
            return request;
        }
    }
}
