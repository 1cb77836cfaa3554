/*
 * Client for the software key endpoints under the "/v/1" path, used to add, delete, list and read
 * keys for an ID. Each operation has a blocking form and an async form. Both forms build the
 * request with one of two static builders, which reject blank arguments before any network call.
 * They run it through the RestClient inherited from BaseApi and pass the response to
 * HandleErrorResponses, which throws for every status except OK and NotFound. Listing turns the
 * JSON object into a UserKeys through KeysFromResponseContent. The async reads go through
 * AuthenticateAndExecuteTaskAsync with the token provider, while async add and delete use plain
 * ExecuteTaskAsync and depend on the client's own authenticator.
 */
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.CloudServices.Api.RestSharp;
using ObsaDex.CloudServices.Sdk.Common;
using ObsaDex.CloudServices.Sdk.Common.RestSharp;

namespace ObsaDex.CloudServices.Api.Apis.Activation
{
    public class ActivationKeyApi : BaseApi, IActivationKeyApi
    {
        /// <summary>
        /// Passing needsAuth true makes BaseApi attach an OAuth authenticator when it lazily builds
        /// the client.
        /// </summary>
        public ActivationKeyApi(IOauth2AccessTokenProvider accessTokenProvider, ApiConfig config)
            : base(accessTokenProvider, config, "/v/1", true)
        {
        }

        /// <summary>
        /// Sends a POST with no body to key/{ObsaDexId}/{Key}; a 404 reply is accepted like a 200
        /// because the handler lets NotFound through.
        /// </summary>
        public void AddKey(string obsaDexId, string key)
        {
            RestRequest request = GetKeyActionRequest(obsaDexId, key, Method.POST);
            IRestResponse response = RestClient.Execute(request);
            HandleErrorResponses(response);
        }

        /// <summary>
        /// The continuation's true result only satisfies the generic helper; callers see a Task
        /// that faults with whatever HandleErrorResponses throws.
        /// </summary>
        public Task AddKeyAsync(string obsaDexId, string key)
        {
            RestRequest request = GetKeyActionRequest(obsaDexId, key, Method.POST);
            Task<IRestResponse> task = RestClient.ExecuteTaskAsync(request);
            return task.ContinueAndPropagateExceptions(response =>
                                                           {
                                                               HandleErrorResponses(response);
                                                               return true;
                                                           });
        }

        /// <summary>
        /// Deleting a key the server does not find returns quietly, since NotFound passes the
        /// status check.
        /// </summary>
        public void DeleteKey(string obsaDexId, string key)
        {
            RestRequest request = GetKeyActionRequest(obsaDexId, key, Method.DELETE);
            IRestResponse response = RestClient.Execute(request);
            HandleErrorResponses(response);
        }

        public Task DeleteKeyAsync(string obsaDexId, string key)
        {
            RestRequest request = GetKeyActionRequest(obsaDexId, key, Method.DELETE);
            Task<IRestResponse> task = RestClient.ExecuteTaskAsync(request);
            return task.ContinueAndPropagateExceptions(response =>
                                                           {
                                                               HandleErrorResponses(response);
                                                               return true;
                                                           });
        }

        /// <summary>
        /// When the reply body is empty, for example on an accepted 404 with no content, the result
        /// is an empty UserKeys rather than an error.
        /// </summary>
        public UserKeys GetKeys(string obsaDexId)
        {
            RestRequest request = GetKeyByObsaDexIdRequest(obsaDexId);
            IRestResponse response = RestClient.Execute(request);
            HandleErrorResponses(response);
            return KeysFromResponseContent(response.Content);
        }

        public Task<UserKeys> GetKeysAsync(string obsaDexId)
        {
            RestRequest request = GetKeyByObsaDexIdRequest(obsaDexId);
            // Unlike AddKeyAsync and DeleteKeyAsync, this call passes the token provider
            // explicitly to AuthenticateAndExecuteTaskAsync.
            Task<IRestResponse> getTask = RestClient.AuthenticateAndExecuteTaskAsync(request, _accessTokenProvider);
            return getTask.ContinueAndPropagateExceptions(
                                                          response =>
                                                              {
                                                                  HandleErrorResponses(response);
                                                                  return KeysFromResponseContent(response.Content);
                                                              });
        }

        public KeyItem GetKeyInfo(string obsaDexId, string key)
        {
            var request = GetKeyActionRequest(obsaDexId, key, Method.GET);
            // Execute<KeyItem> deserializes through the client's registered handlers; a NotFound
            // reply passes the check, so whatever Data RestSharp produced is returned.
            var response = RestClient.Execute<KeyItem>(request);
            HandleErrorResponses(response);
            return response.Data;
        }

        public Task<KeyItem> GetKeyInfoAsync(string obsaDexId, string key)
        {
            var request = GetKeyActionRequest(obsaDexId, key, Method.GET);
            Task<IRestResponse> getTask = RestClient.AuthenticateAndExecuteTaskAsync(request, _accessTokenProvider);
            return getTask.ContinueAndPropagateExceptions(
                                                          response =>
                                                              {
                                                                  HandleErrorResponses(response);
                                                                  // The async form deserializes the raw content with
                                                                  // Json.NET directly instead of relying on
                                                                  // RestSharp's typed Execute.
                                                                  return JsonConvert.DeserializeObject<KeyItem>(
                                                                                                                response.Content);
                                                              });
        }

        /// <summary>
        /// Whitespace-only values such as "  " are rejected as well as null and empty ones. The
        /// ArgumentException is thrown synchronously, so the async callers throw before any Task is
        /// created.
        /// </summary>
        private static RestRequest GetKeyActionRequest(string obsaDexId, string key, Method method)
        {
            if (string.IsNullOrWhiteSpace(obsaDexId))
            {
                throw new System.ArgumentException("ObsaDex ID cannot be null or empty", "obsaDexId");
            }
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new System.ArgumentException("Software key cannot be null or empty", "key");
            }

            var request = new RestRequest
                              {
                                  Resource = "key/{ObsaDexId}/{Key}",
                                  Method = method,
                                  RequestFormat = DataFormat.Json
                              };
            request.AddUrlSegment("ObsaDexId", obsaDexId);
            request.AddUrlSegment("Key", key);

            return request;
        }

        private static RestRequest GetKeyByObsaDexIdRequest(string obsaDexId)
        {
            if (string.IsNullOrWhiteSpace(obsaDexId))
            {
                throw new System.ArgumentException("ObsaDex ID cannot be null or empty", "obsaDexId");
            }

            var request = new RestRequest
                              {
                                  Resource = "key/{ObsaDexId}",
                                  Method = Method.GET,
                                  RequestFormat = DataFormat.Json
                              };
            request.AddUrlSegment("ObsaDexId", obsaDexId);

            return request;
        }

        /// <summary>
        /// Each top-level JSON property becomes one ProductKey: the property name is the key, and
        /// its value is reserialized to text and read as a KeyItem. For example,
        /// {"A1":{...},"B2":{...}} yields two entries with Key "A1" and "B2".
        /// </summary>
        private static UserKeys KeysFromResponseContent(string responseContent)
        {
            var keysFromResponseContent = new UserKeys();
            if (string.IsNullOrEmpty(responseContent))
            {
                return keysFromResponseContent;
            }
            JObject parsedContent = JObject.Parse(responseContent);
            if (parsedContent == null)
            {
                throw new ActivationKeyApiException($"Unable to parse response content: {responseContent}");
            }

            foreach (var productKey in parsedContent)
            {
                // Keys come back in the order of the JSON properties; ObsaDexId on the list is
                // left unset.
                keysFromResponseContent.Add(new ProductKey
                                                {
                                                    Key = productKey.Key,
                                                    KeyItem = JsonConvert.DeserializeObject<KeyItem>(productKey.Value.ToString())
                                                });
            }
            return keysFromResponseContent;
        }

        /// <summary>
        /// Maps the status to an outcome: OK and NotFound return normally. 403 raises
        /// ActivationKeyApiException with the response's error string, and 406 raises
        /// UnacceptableKeyException carrying the whole response. Any other code, including 201 or
        /// 204, raises UnexpectedServerResponseException.
        /// </summary>
        private static void HandleErrorResponses(IRestResponse response)
        {
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                case HttpStatusCode.NotFound: // NotFound is probably the result of a DELETE request and *isn't* an error
                    break;
                case HttpStatusCode.Forbidden:
                    throw new ActivationKeyApiException(response.ToErrorString());
                case HttpStatusCode.NotAcceptable:
                    throw new UnacceptableKeyException(response);
                default:
                    throw new UnexpectedServerResponseException("Unexpected HttpStatusCode", response);
            }
        }
    }
}
