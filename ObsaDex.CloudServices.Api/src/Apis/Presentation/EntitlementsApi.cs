/*
 * Fetches named entitlements for the caller as a string-to-string map from a GET on the
 * entitlements resource. The blocking and task-based methods both use CreateEntitlementsRequest to
 * build the query and HandleErrorResponse to turn failures into exceptions. They then parse the
 * body with Json.NET.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    public class EntitlementsApi : BaseApi, IEntitlementsApi
    {
        public EntitlementsApi(IOauth2AccessTokenProvider accessTokenProvider, ApiConfig config)
            : base(accessTokenProvider, config, "api/v1", true)
        {
            
        }

        // ReSharper disable once LocalizableElement
        public IDictionary<string, string> GetEntitlements(string[] whichEntitlements)
        {
            RestRequest request = CreateEntitlementsRequest(whichEntitlements);
            IRestResponse response = RestClient.Execute(request);
            HandleErrorResponse(response);
            // The body must be a JSON object whose values are strings.
            var result = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Content);
            return result;
        }

        // ReSharper disable once LocalizableElement
        public Task<IDictionary<string, string>> GetEntitlementsAsync(string[] whichEntitlements)
        {
            RestRequest request = CreateEntitlementsRequest(whichEntitlements);
            var task = RestClient.ExecuteTaskAsync(request); // IRestResponse
            return task.ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponse(response);
                // Json.NET fills the interface type with a concrete dictionary, so the result
                // matches the blocking path.
                var result = JsonConvert.DeserializeObject<IDictionary<string, string>>(response.Content);
                return result;
            });
        }

        private static RestRequest CreateEntitlementsRequest(string[] whichEntitlements)
        {
            // An empty array is rejected before any request is sent. A null array fails here on
            // Length.
            if (whichEntitlements.Length == 0)
            {
                throw new ArgumentException(@"must supply one or more entitlements to get");
            }
            var request = new RestRequest("/entitlements");
            // Names are comma-joined into one items query value, so ["a", "b"] becomes items=a,b.
            var whichEntitlementsStr = string.Join(",", whichEntitlements);
            request.AddParameter("items", whichEntitlementsStr, ParameterType.QueryString);
            return request;
        }

        private static void HandleErrorResponse(IRestResponse response)
        {
            // Order matters: transport failures are reported first, then 401 as its own exception
            // type, then any other non-200 status. Last comes a client exception on an otherwise
            // 200 response, such as a body RestSharp failed to process.
            if (response.ResponseStatus != ResponseStatus.Completed)
            {
                throw new ServiceUnavailableException("request failed from network transport error");
            }
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizedUserException("user is not authorized");
            }
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new PresentApiException("request failed with status code: " + response.StatusCode);
            }
            if (response.ErrorException != null)
            {
                throw new PresentApiException(@"request failed with exception: (see inner exception)", response.ErrorException);
            }
        }
    }
}
