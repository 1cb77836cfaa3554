using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using RestSharp;
using ObsaDex.CloudServices.Api.Apis.Exceptions;
using ObsaDex.CloudServices.Api.Apis.Library.Model;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.CloudServices.Api.RestSharp;
using ObsaDex.CloudServices.Sdk.Common;
using ObsaDex.CloudServices.Sdk.Common.RestSharp;
using Method = RestSharp.Method;

namespace ObsaDex.CloudServices.Api.Apis.Library
{
    /// <summary>
    /// Every call targets one user's captures. A null, empty or whitespace user id means the
    /// current user, sent as the "me" segment. Each operation has a blocking and a task-based form
    /// that must stay in step: the same request builder, the same accepted status and the same
    /// payload check.
    /// </summary>
    public class CapturesApi : BaseApi, ICapturesApi
    {
        public CapturesApi(IOauth2AccessTokenProvider accessTokenProvider, ApiConfig config)
            : base(accessTokenProvider, config, "/api/v1", true)
        {
        }

        /// <summary>
        /// List the captures for the current user.
        /// </summary>
        /// <returns>The captures in the user's library.</returns>
        public CaptureListing ListCaptures()
        {
            // A null user id resolves to the current user, and Default() supplies the page options
            // used when the caller gives none.
            return ListCaptures(null, CapturesApiPaginationOption.Default());
        }

        /// <summary>
        /// List the captures for the current user
        /// </summary>
        /// <returns>The captures in the user's library.</returns>
        public Task<CaptureListing> ListCapturesAsync()
        {
            return ListCapturesAsync(null, CapturesApiPaginationOption.Default());
        }

        /// <summary>
        /// List the captures for the current user.
        /// </summary>
        /// <param name="pagination">Pagination options for querying the list of captures.</param> 
        /// <returns>The captures in the user's library.</returns>
        public CaptureListing ListCaptures(CapturesApiPaginationOption pagination)
        {
            return ListCaptures(null, pagination);
        }

        /// <summary>
        /// List the captures for the current user.
        /// </summary>
        /// <param name="pagination">Pagination options for querying the list of captures.</param> 
        /// <returns>The captures in the user's library.</returns>
        public Task<CaptureListing> ListCapturesAsync(CapturesApiPaginationOption pagination)
        {
            return ListCapturesAsync(null, pagination);
        }

        /// <summary>
        /// List the captures for the specified user.
        /// </summary>
        /// <param name="obsaDexId">The user to retrieve captures for.</param>
        /// <returns>The publishes in the user's library.</returns>
        public CaptureListing ListCaptures(string obsaDexId)
        {
            return ListCaptures(obsaDexId, CapturesApiPaginationOption.Default());
        }

        /// <summary>
        /// List the captures for the specified user.
        /// </summary>
        /// <param name="obsaDexId">The user to retrieve captures for.</param>
        /// <returns>The publishes in the user's library.</returns>
        public Task<CaptureListing> ListCapturesAsync(string obsaDexId)
        {
            return ListCapturesAsync(obsaDexId, CapturesApiPaginationOption.Default());
        }

        /// <summary>
        /// List the captures for the specified user.
        /// </summary>
        /// <param name="obsaDexId">The user to retrieve captures for.</param>
        /// <param name="pagination">Pagination options for querying the list of captures.</param>
        /// <exception cref="DeserializationFailureException">Failed to deserialize a CaptureListing from the response.</exception>
        /// <returns>The publishes in the user's library.</returns>
        public CaptureListing ListCaptures(string obsaDexId, CapturesApiPaginationOption pagination)
        {
            // A null pagination fails inside the builder before any request is sent, so callers
            // should pass Default() instead of null.
            var request = CreateListCapturesRequest(obsaDexId, pagination);
            var response = RestClient.Execute<CaptureListing>(request);
            // The status is checked before the payload, so a 404 or 401 surfaces as its own
            // exception rather than as a deserialization failure.
            HandleErrorResponses(response, HttpStatusCode.OK);

            // An empty Publishes list is a valid page. Only a missing body or a missing list
            // counts as a failed parse.
            if (response.Data == null || response.Data.Publishes == null)
            {
                throw new DeserializationFailureException("Failed to deserialize CaptureListing from response");
            }

            return response.Data;
        }

        /// <summary>
        /// List the captures for the specified user.
        /// </summary>
        /// <param name="obsaDexId">The user to retrieve captures for.</param>
        /// <param name="pagination">Pagination options for querying the list of captures.</param>
        /// <returns>The publishes in the user's library.</returns>
        public Task<CaptureListing> ListCapturesAsync(string obsaDexId, CapturesApiPaginationOption pagination)
        {
            // The request is built outside the task, so argument errors throw from this call
            // itself instead of faulting the returned task.
            var request = CreateListCapturesRequest(obsaDexId, pagination);
            return RestClient.AuthenticateAndExecuteTaskAsync<CaptureListing>(request, _accessTokenProvider).ContinueAndPropagateExceptions(response =>
            {
                // These are the same checks as the blocking form, and the two must be kept in
                // step.
                HandleErrorResponses(response, HttpStatusCode.OK);
                if (response.Data == null || response.Data.Publishes == null)
                {
                    throw new DeserializationFailureException("Failed to deserialize CaptureListing from response");
                }
                return response.Data;
            });
        }

        /// <summary>
        /// Get detailed information about the specified capture for the current user.
        /// </summary>
        /// <param name="publishId">The identifier of the capture to retrieve.</param>
        /// <exception cref="DeserializationFailureException">Failed to deserialize a CaptureDetail from the response.</exception>
        /// <returns>The detailed capture information.</returns>
        public CaptureDetail GetCaptureDetail(string publishId)
        {
            return GetCaptureDetail(null, publishId);
        }

        /// <summary>
        /// Get detailed information about the specified capture for the current user.
        /// </summary>
        /// <param name="publishId">The identifier of the capture to retrieve.</param>
        /// <returns>The detailed capture information.</returns>
        public Task<CaptureDetail> GetCaptureDetailAsync(string publishId)
        {
            return GetCaptureDetailAsync(null, publishId);
        }

        /// <summary>
        /// Get detailed information about the specified capture for the specified user.
        /// </summary>
        /// <param name="obsaDexId">The user that owns the capture.</param>
        /// <param name="publishId">The identifier of the capture to retrieve.</param>
        /// <returns>The detailed capture information.</returns>
        public CaptureDetail GetCaptureDetail(string obsaDexId, string publishId)
        {
            // The check order matches ListCaptures: status first, then payload.
            var request = CreateCaptureDetailRequest(obsaDexId, publishId);
            var response = RestClient.Execute<CaptureDetail>(request);
            HandleErrorResponses(response, HttpStatusCode.OK);

            // A missing or blank PublishId counts as a failed parse. It is the only field checked.
            if (response.Data == null || string.IsNullOrWhiteSpace(response.Data.PublishId))
            {
                throw new DeserializationFailureException("Failed to deserialize CaptureDetail from response");
            }

            return response.Data;
        }

        /// <summary>
        /// Get detailed information about the specified capture for the specified user.
        /// </summary>
        /// <param name="obsaDexId">The user that owns the capture.</param>
        /// <param name="publishId">The identifier of the capture to retrieve.</param>
        /// <returns>The detailed capture information.</returns>
        public Task<CaptureDetail> GetCaptureDetailAsync(string obsaDexId, string publishId)
        {
            var request = CreateCaptureDetailRequest(obsaDexId, publishId);
            return RestClient.AuthenticateAndExecuteTaskAsync<CaptureDetail>(request, _accessTokenProvider).ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponses(response, HttpStatusCode.OK);
                if (response.Data == null || string.IsNullOrWhiteSpace(response.Data.PublishId))
                {
                    throw new DeserializationFailureException("Failed to deserialize CaptureDetail from response");
                }
                return response.Data;
            });
        }

        /// <summary>
        /// Publish a capture, or uploaded file, in one or more configurations.
        /// </summary>
        /// <param name="request">The publish request for the file(s)</param>
        /// <exception cref="DeserializationFailureException">Failed to deserialize a CapturePublishResponse from the response.</exception>
        /// <returns>The publish response with job information.</returns>      
        public CapturePublishResponse PublishCaptures(CapturePublishRequest request)
        {
            return PublishCaptures(null, request);
        }

        /// <summary>
        /// Publish a capture, or uploaded file, in one or more configurations.
        /// </summary>
        /// <param name="request">The publish request for the file(s)</param>
        /// <returns>The publish response with job information.</returns>      
        public Task<CapturePublishResponse> PublishCapturesAsync(CapturePublishRequest request)
        {
            return PublishCapturesAsync(null, request);
        }

        /// <summary>
        /// Publish a capture, or uploaded file, in one or more configurations.
        /// </summary>
        /// <param name="obsaDexId">The user that uploaded the file.</param>
        /// <param name="request">The publish request for the file(s)</param>
        /// <exception cref="DeserializationFailureException">Failed to deserialize a CapturePublishResponse from the response.</exception>
        /// <returns>The publish response with job information.</returns>        
        public CapturePublishResponse PublishCaptures(string obsaDexId, CapturePublishRequest request)
        {
            var req = CreatePublishCapturesRequest(obsaDexId, request);
            var response = RestClient.Execute<CapturePublishResponse>(req);
            // Publishing is accepted for later processing, so 202 is the only success status. A
            // 200 or 201 would throw LibraryApiException.
            HandleErrorResponses(response, HttpStatusCode.Accepted);
            // A publish must yield at least one job. Zero jobs is reported as a deserialization
            // failure even when the body parsed.
            if (response.Data == null || response.Data.Jobs == null || response.Data.Jobs.Count < 1)
            {
                throw new DeserializationFailureException("Failed to deserialize CapturePublishResponse from the response");
            }

            return response.Data;
        }

        /// <summary>
        /// Publish a capture, or uploaded file, in one or more configurations.
        /// </summary>
        /// <param name="obsaDexId">The user that uploaded the file.</param>
        /// <param name="request">The publish request for the file(s)</param>
        /// <returns>The publish response with job information.</returns>        
        public Task<CapturePublishResponse> PublishCapturesAsync(string obsaDexId, CapturePublishRequest request)
        {
            // Argument errors from the builder throw here directly rather than through the
            // returned task.
            var req = CreatePublishCapturesRequest(obsaDexId, request);
            return RestClient.AuthenticateAndExecuteTaskAsync<CapturePublishResponse>(req, _accessTokenProvider).ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponses(response, HttpStatusCode.Accepted);
                if (response.Data == null || response.Data.Jobs == null || response.Data.Jobs.Count < 1)
                {
                    throw new DeserializationFailureException("Failed to deserialize CapturePublishResponse from the response");
                }
                return response.Data;
            });
        }

        /// <summary>
        /// Deletes the specified capture.
        /// </summary>
        /// <param name="publishId">The identifier of the capture to retrieve.</param>
        /// <returns>True if the capture was deleted.</returns>
        public bool DeleteCapture(string publishId)
        {
            return DeleteCapture(null, publishId);
        }

        /// <summary>
        /// Deletes the specified capture.
        /// </summary>
        /// <param name="publishId">The identifier of the capture to retrieve.</param>
        /// <returns>True if the capture was deleted.</returns>
        public Task<bool> DeleteCaptureAsync(string publishId)
        {
            return DeleteCaptureAsync(null, publishId);
        }

        /// <summary>
        /// Deletes the specified capture
        /// </summary>
        /// <param name="obsaDexId">The user that owns the capture.</param>
        /// <param name="publishId">The identifier of the capture to retrieve.</param>
        /// <returns>True if the capture was deleted.</returns>
        public bool DeleteCapture(string obsaDexId, string publishId)
        {
            var request = CreateDeleteCaptureRequest(obsaDexId, publishId);
            var response = RestClient.Execute(request);
            // Only 204 counts as success. A 200 would throw LibraryApiException.
            HandleErrorResponses(response, HttpStatusCode.NoContent);
            // This never returns false, because every failure is an exception.
            return true;
        }

        /// <summary>
        /// Deletes the specified capture
        /// </summary>
        /// <param name="obsaDexId">The user that owns the capture.</param>
        /// <param name="publishId">The identifier of the capture to retrieve.</param>
        /// <exception cref="LibraryApiException">Failed to delete the publish</exception>
        /// <returns>True if the capture was deleted.</returns>
        public Task<bool> DeleteCaptureAsync(string obsaDexId, string publishId)
        {
            var request = CreateDeleteCaptureRequest(obsaDexId, publishId);
            // Only the status of this response is used, and its body is never read.
            return RestClient.AuthenticateAndExecuteTaskAsync<CapturePublishResponse>(request, _accessTokenProvider).ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponses(response, HttpStatusCode.NoContent);
                return true;
            });
        }

        /// <summary>
        /// This maps a response to a typed exception, or returns normally when its status is one of
        /// the expected codes.
        /// </summary>
        private static void HandleErrorResponses(IRestResponse response, params HttpStatusCode[] expected)
        {
            // 404 and 401 are checked first, so they throw their own types even if a caller lists
            // them as expected. A 404 maps to PublishDoesNotExistException on every call, listing
            // included.
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                throw new PublishDoesNotExistException(response.ToErrorString());
            }

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new Errors.UnauthorizedException(response.ToErrorString());   
            }

            // Any other status, whether an error such as 500 or an unlisted success, becomes
            // LibraryApiException. The status is stored in Data for callers that need to branch on
            // it.
            if (!expected.ToList().Contains(response.StatusCode))
            {
                var exception = new LibraryApiException(response.ToErrorString());
                exception.Data["ResponseHttpStatusCode"] = response.StatusCode;
                throw exception;
            }
        }

        private static RestRequest CreateListCapturesRequest(string obsaDexId, CapturesApiPaginationOption pagination)
        {
            var request = new RestRequest {Resource = "captures/{obsaDexId}", Method = Method.GET, RequestFormat = DataFormat.Json};
            // A null, empty or whitespace id becomes "me", the current user.
            request.AddUrlSegment("obsaDexId", string.IsNullOrWhiteSpace(obsaDexId) ? "me" : obsaDexId);
            // Only options that are set go on the query string. When an option is unset, that
            // parameter is left to the server.
            if (pagination.HasStartIndex())
            {
                request.AddParameter("startIndex", pagination.StartIndex, ParameterType.QueryString);
            }
            if (pagination.HasTakeValue())
            {
                request.AddParameter("take", pagination.Take, ParameterType.QueryString);
            }
            return request;
        }

        private static RestRequest CreateCaptureDetailRequest(string obsaDexId, string publishId)
        {
            // A blank id is rejected before a request is built, so nothing is sent. The exception
            // names publishId.
            if (string.IsNullOrWhiteSpace(publishId))
            {
                throw new ArgumentException("The publish id cannot be null or empty", "publishId");
            }

            var request = new RestRequest { Resource = "captures/{obsaDexId}/publishes/{publishId}", Method = Method.GET, RequestFormat = DataFormat.Json };
            request.AddUrlSegment("obsaDexId", string.IsNullOrWhiteSpace(obsaDexId) ? "me" : obsaDexId);
            request.AddUrlSegment("publishId", publishId);
            return request;
        }

        private static RestRequest CreatePublishCapturesRequest(string obsaDexId, CapturePublishRequest request)
        {
            // A null request or a null PublishRequests throws NullReferenceException here rather
            // than ArgumentException. An empty list is rejected before any call is made.
            if (request.PublishRequests.Count < 1)
            {
                throw new ArgumentException("The list of publish requests cannot be empty", "request");
            }

            // One blank file id rejects the whole batch, and nothing is sent for the valid
            // entries.
            if (request.PublishRequests.Any(r => string.IsNullOrWhiteSpace(r.ObsaDexFileId)))
            {
                throw new ArgumentException("The file id cannot be null or empty", "request");
            }

            var req = new RestRequest { Resource = "captures/{obsaDexId}/publishes", Method = Method.POST, RequestFormat = DataFormat.Json };
            req.AddUrlSegment("obsaDexId", string.IsNullOrWhiteSpace(obsaDexId) ? "me" : obsaDexId);
            // The whole CapturePublishRequest is serialized as the JSON body, not just its
            // PublishRequests.
            req.AddJsonBody(request);
            return req;
        }

        private static RestRequest CreateDeleteCaptureRequest(string obsaDexId, string publishId)
        {
            // As with the detail request, a blank id is rejected before anything is sent.
            if (string.IsNullOrWhiteSpace(publishId))
            {
                throw new ArgumentException("The publish id cannot be null or empty", "publishId");
            }

            var request = new RestRequest { Resource = "captures/{obsaDexId}/publishes/{publishId}", Method = Method.DELETE, RequestFormat = DataFormat.Json };
            request.AddUrlSegment("obsaDexId", string.IsNullOrWhiteSpace(obsaDexId) ? "me" : obsaDexId);
            request.AddUrlSegment("publishId", publishId);
            return request;
        }
    }
}
