/*
 * ShareApi creates, updates, deletes and reads shares through an authenticated REST client rooted
 * at "api/v1". Each operation has a blocking form and a task-returning form, and both call the
 * same private builder, so they send identical requests. Each operation counts exactly one status
 * code as success: 201 for create, 204 for update, and 200 for delete and get. Any other status is
 * turned into an operation-specific exception whose message comes from response.ToErrorString().
 * The file also declares two PresentApiException subtypes; GroupApi and UserApi use
 * UnauthorizedUserException for authorization failures.
 */
namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    using System;
    using System.Net;
    using System.Runtime.Serialization;
    using System.Threading.Tasks;
    using RestSharp = global::RestSharp;

    using ObsaDex.CloudServices.Api.OAuth;
    using ObsaDex.CloudServices.Api.Models;
    using ObsaDex.CloudServices.Sdk.Common;
    using ObsaDex.CloudServices.Sdk.Common.RestSharp;

    public class ShareApi : BaseApi, IShareApi
    {
        /// <summary>
        /// The base is given the "api/v1" prefix and needsAuth true, so every resource path below,
        /// such as "shares", is relative to that prefix.
        /// </summary>
        public ShareApi(IOauth2AccessTokenProvider tokenProvider, ApiConfig config)
            : base(tokenProvider, config, "api/v1", needsAuth: true)
        {
        }

        public ShareResponse CreateShare(CreateShareRequest shareRequest)
        {
            var request = GetCreateShareRequest(shareRequest);

            var response = RestClient.Execute<ShareResponse>(request);

            // Only 201 Created counts as success, so a 200 OK from the server would still raise
            // CreateShareException.
            if (response.StatusCode == HttpStatusCode.Created)
            {
                return response.Data;
            }

            var message = response.ToErrorString();
            throw new CreateShareException(message);
        }

        /// <summary>
        /// Async version of CreateShare().
        /// </summary>
        /// <param name="shareRequest">The CreateShare request data.</param>
        /// <exception cref="CreateShareException">Thrown if the create failed.</exception>
        /// <returns>A task that returns a ShareResponse model.</returns>
        public Task<ShareResponse> CreateShareAsync(CreateShareRequest shareRequest)
        {
            // The request is built before any task exists, so anything thrown while building it
            // reaches the caller directly instead of through the returned task.
            var request = GetCreateShareRequest(shareRequest);

            return RestClient.ExecuteTaskAsync<ShareResponse>(request)
                    .ContinueAndPropagateExceptions(response =>
                    {
                        // This applies the same status rule as CreateShare, but the check runs
                        // inside the continuation, after the response arrives.
                        if (response.StatusCode == HttpStatusCode.Created)
                        {
                            return response.Data;
                        }
    
                        var message = response.ToErrorString();
                        throw new CreateShareException(message);
                    }); ;
        }

        /// <summary>
        /// This builds a POST to "shares" with a JSON body whose keys are the lower-case names of
        /// the anonymous object: fileId, title and privacy.
        /// </summary>
        private static RestSharp.RestRequest GetCreateShareRequest(CreateShareRequest shareRequest)
        {
            var request = new RestSharp.RestRequest
                              {
                                  Resource = "shares",
                                  Method = RestSharp.Method.POST,
                                  RequestFormat = RestSharp.DataFormat.Json
                              };

            // This asks for a JSON reply, which is the format the ShareResponse result is
            // deserialized from.
            request.AddHeader("Accept", "application/json");
            request.AddBody(new
            {
                fileId = shareRequest.FileId,
                title = shareRequest.Title,
                privacy = shareRequest.Privacy
            });

            return request;
        }

        /// <summary>
        /// Only 204 No Content counts as success; a 200 with a body still throws
        /// UpdateShareException.
        /// </summary>
        public void UpdateShare(string hash, UpdateShareRequest shareRequest)
        {
            var request = GetUpdateRequest(hash, shareRequest);

            var response = RestClient.Execute(request);

            if (response.StatusCode == HttpStatusCode.NoContent)
            {
                return;
            }
            else
            {
                var message = response.ToErrorString();
                throw new UpdateShareException(message);
            }
        }

        /// <summary>
        /// Async versoin of UpdateShare
        /// </summary>
        /// <param name="hash">Unique Hash identifying the Share.</param>
        /// <param name="shareRequest">The UpdateShare request.</param>
        /// <exception cref="UpdateShareException">Thrown if the update failed.</exception>
        /// <exception cref="System.ArgumentException">Thrown if the hash is null or empty.</exception>
        /// <returns>A task with no return type. Can be used to determine completion or exception information.</returns>
        public Task UpdateShareAsync(string hash, UpdateShareRequest shareRequest)
        {
            // GetUpdateRequest validates its arguments synchronously, so an empty hash or an empty
            // update throws ArgumentException here rather than faulting the task.
            var request = GetUpdateRequest(hash, shareRequest);

            return RestClient.ExecuteTaskAsync(request).
                    ContinueAndPropagateExceptions(
                        response =>
                        {
                            if (response.StatusCode == HttpStatusCode.NoContent)
                            {
                                // The value is only there to give the continuation a result type;
                                // the method returns a plain Task, so callers see completion or
                                // the exception.
                                return 0;
                            }
                            else
                            {
                                var message = response.ToErrorString();
                                throw new UpdateShareException(message);
                            }
                        });
        }

        /// <summary>
        /// The hash must be non-empty, and at least one of FileId or Privacy must be non-empty. For
        /// example, FileId "" with Privacy null throws, while FileId "abc" with Privacy null
        /// passes, and both keys are still sent in the PATCH body.
        /// </summary>
        private static RestSharp.RestRequest GetUpdateRequest(string hash, UpdateShareRequest shareRequest)
        {
            if (string.IsNullOrEmpty(hash))
                throw new ArgumentException("hash cannot be empty");

            if (string.IsNullOrEmpty(shareRequest.FileId) && string.IsNullOrEmpty(shareRequest.Privacy)) 
                throw new ArgumentException("FileId and Privacy can't both be empty");
            
            var request = new RestSharp.RestRequest
            {
                Resource = "shares/{Hash}",
                Method = RestSharp.Method.PATCH,
                RequestFormat = RestSharp.DataFormat.Json
            };

            // This fills the "{Hash}" placeholder in Resource, so the segment name must match
            // "Hash" exactly.
            request.AddUrlSegment("Hash", hash);
            request.AddHeader("Accept", "application/json");
            request.AddBody(new { fileId = shareRequest.FileId, privacy = shareRequest.Privacy });

            return request;
        }

        /// <summary>
        /// The response is typed as ShareResponse but its data is not read; only a 200 OK counts as
        /// success, so a 204 would raise DeleteShareException.
        /// </summary>
        public void DeleteShare(string hash)
        {
            var request = GetDeleteRequest(hash);

            var response = RestClient.Execute<ShareResponse>(request);

            if (response.StatusCode != HttpStatusCode.OK)
            {
                var message = response.ToErrorString();
                throw new DeleteShareException(message);
            }
        }

        /// <summary>
        /// Async versoin of DeleteShare
        /// </summary>
        /// <param name="hash">Unique Hash identifying the Share.</param>
        /// <exception cref="DeleteShareException">Thrown if the delete failed.</exception>
        /// <returns>A task with no return type. Can be used to determine completion or exception information.</returns>
        public Task DeleteShareAsync(string hash)
        {
            var request = GetDeleteRequest(hash);

            return RestClient.ExecuteTaskAsync<ShareResponse>(request)
                .ContinueAndPropagateExceptions(
                    response =>
                    {
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            var message = response.ToErrorString();
                            throw new DeleteShareException(message);
                        }

                        // This is a placeholder result; callers of the returned Task only observe
                        // completion or failure.
                        return 0;
                    });
        }
        
        /// <summary>
        /// The hash goes into the URL segment as given, with no emptiness check here.
        /// </summary>
        private static RestSharp.RestRequest GetDeleteRequest(string hash)
        {
            var request = new RestSharp.RestRequest
            {
                Resource = "shares/{Hash}",
                Method = RestSharp.Method.DELETE,
                RequestFormat = RestSharp.DataFormat.Json
            };

            request.AddUrlSegment("Hash", hash);
            request.AddHeader("Accept", "application/json");

            return request;
        }

        /// <summary>
        /// Only 200 OK returns data; any other status raises the Model-namespace GetShareException.
        /// </summary>
        public ShareResponse GetShare(string hash)
        {
            var request = GetShareRequest(hash);

            var response = RestClient.Execute<ShareResponse>(request);

            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response.Data;
            }
            else
            {
                var message = response.ToErrorString();
                throw new Model.GetShareException(message);
            }
        }

        /// <summary>
        /// Async versoin of GetShare
        /// </summary>
        /// <param name="hash">Unique Hash identifying the Share.</param>
        /// <exception cref="Model.GetShareException">Thrown if the get failed.</exception>
        /// <returns>A task with the ShareResponse.</returns>
        public Task<ShareResponse> GetShareAsync(string hash)
        {
            var request = GetShareRequest(hash);

            return RestClient.ExecuteTaskAsync<ShareResponse>(request)
                        .ContinueAndPropagateExceptions(
                            response =>
                            {
                                if (response.StatusCode == HttpStatusCode.OK)
                                {
                                    return response.Data;
                                }
                                else
                                {
                                    var message = response.ToErrorString();
                                    throw new Model.GetShareException(message);
                                }
                            });
        }

        /// <summary>
        /// This builds a GET on "shares/{Hash}". No body is added, so the JSON request format
        /// affects nothing in the request.
        /// </summary>
        private static RestSharp.RestRequest GetShareRequest(string hash)
        {
            var request = new RestSharp.RestRequest
            {
                Resource = "shares/{Hash}",
                Method = RestSharp.Method.GET,
                RequestFormat = RestSharp.DataFormat.Json
            };

            request.AddUrlSegment("Hash", hash);
            request.AddHeader("Accept", "application/json");

            return request;
        }
    }

    /// <summary>
    /// Because it derives from PresentApiException, a handler catching that base type also catches
    /// this one.
    /// </summary>
    [Serializable]
    public class InvalidCredentialsException : PresentApiException
    {
        public InvalidCredentialsException() { }
        public InvalidCredentialsException(string message) : base(message) { }
        public InvalidCredentialsException(string message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// With [Serializable], this constructor lets serialization rebuild the exception from
        /// SerializationInfo.
        /// </summary>
        protected InvalidCredentialsException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        { }
    }

    /// <summary>
    /// GroupApi's error handler throws this for 401 and 403 responses, and UserApi's error handler
    /// throws it for 401.
    /// </summary>
    [Serializable]
    public class UnauthorizedUserException : PresentApiException
    {
        public UnauthorizedUserException() { }
        public UnauthorizedUserException(string message) : base(message) { }
        public UnauthorizedUserException(string message, Exception inner) : base(message, inner) { }
        protected UnauthorizedUserException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        { }
    }
}
