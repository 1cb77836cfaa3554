/*
 * Analytics report shapes plus a client for the assessment endpoints under "/api/v2". The client
 * builds its own RestClient with an OAuth authenticator and Json.NET deserialization instead of
 * deriving from BaseApi. Every operation has a blocking form and a task-based form, and both feed
 * the reply to HandleErrorResponses with the status that counts as success: OK for reads and
 * transfer, Created for create, and NoContent for delete. Delete alone turns a particular 404 into
 * a false result instead of an exception.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.Models;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.CloudServices.Api.RestSharp;
using ObsaDex.CloudServices.Sdk.Common;
using ObsaDex.CloudServices.Sdk.Common.RestSharp;

namespace ObsaDex.CloudServices.Api.Apis.Assessment
{
    /// <summary>
    /// Filled by the deserializer from the analytics report endpoint; the two viewer lists are
    /// separate collections of AnalyticsViewer rows.
    /// </summary>
    public class AnalyticsReportResponse
    {
        public List<AnalyticsViewer> UsersWithCompleteView { get; set; }
        public List<AnalyticsViewer> UsersWithAnyView { get; set; }
        public System.TimeSpan MediaDuration { get; set; }
    }

    /// <summary>
    /// One viewer row in an analytics report, with name, percentage viewed and view count.
    /// </summary>
    public class AnalyticsViewer
    {
        public string ObsaDexId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public decimal PercentViewed { get; set; }
        public int ViewCount { get; set; }
    }

    public class AssessmentAnswer
    {
        public string AnswerText { get; set; }
    }

    public class AssessmentApi : IAssessmentApi
    {
        /// <summary>
        /// Appended to baseUrl by plain string concatenation, so a baseUrl "X" gives requests
        /// rooted at "X/api/v2".
        /// </summary>
        private readonly string _apiVersionPath = "/api/v2";
        private readonly IOauth2AccessTokenProvider _accessTokenProvider;
        private readonly RestClient _restClient;
        /// <summary>
        /// Optional; when set, its name and value are sent as a header on create requests only.
        /// </summary>
        public IMultiplexingHint AssessmentMultiplexingHint { get; set; }

        public AssessmentApi(IOauth2AccessTokenProvider accessTokenProvider, string baseUrl)
        {
            _accessTokenProvider = accessTokenProvider;
            _restClient = new RestClient(baseUrl + _apiVersionPath) { Authenticator = new ObsaDexOAuthAuthenticator(accessTokenProvider) };
            // Registering the same Json.NET deserializer for all three JSON content types makes
            // every typed Execute call parse those replies with it.
            var deserializer = new NewtonSoftJsonDeserializer();
            _restClient.AddHandler("application/json", deserializer);
            _restClient.AddHandler("text/json", deserializer);
            _restClient.AddHandler("text/x-json", deserializer);
        }

        /// <summary>
        /// Succeeds only on 200. A 401 becomes UnauthorizedException and a 404 becomes
        /// AssessmentNotFoundException.
        /// </summary>
        public AssessmentModel GetAssessment(string assessmentId)
        {
            var request = new RestRequest
                {
                    Resource = "assessment/{assessmentId}",
                    Method = Method.GET,
                    RequestFormat = DataFormat.Json
                };
            request.AddUrlSegment("assessmentId", assessmentId);
            var response = _restClient.Execute<AssessmentModel>(request);

            HandleErrorResponses(response, HttpStatusCode.OK);

            return response.Data;
        }

        public Task<AssessmentModel> GetAssessmentAsync(string assessmentId)
        {
            var request = new RestRequest
            {
                Resource = "assessment/{assessmentId}",
                Method = Method.GET,
                RequestFormat = DataFormat.Json
            };
            request.AddUrlSegment("assessmentId", assessmentId);
            // The async path passes the token provider to AuthenticateAndExecuteTaskAsync, in
            // addition to the authenticator set on the client.
            Task<IRestResponse<AssessmentModel>> task = _restClient.AuthenticateAndExecuteTaskAsync<AssessmentModel>(request, _accessTokenProvider);
            return task.ContinueAndPropagateExceptions(response =>
                                                           {
                                                               HandleErrorResponses(response, HttpStatusCode.OK);
                                                               return response.Data;
                                                           });
        }

        public AssessmentResponses GetAssessmentResponses(string assessmentId)
        {
            var request = new RestRequest
            {
                Resource = "assessment/{assessmentId}/responses",
                Method = Method.GET,
                RequestFormat = DataFormat.Json
            };
            request.AddUrlSegment("assessmentId", assessmentId);
            var response = _restClient.Execute<List<AssessmentGradeResponseModel>>(request);

            HandleErrorResponses(response, HttpStatusCode.OK);

            // The deserialized list is wrapped in AssessmentResponses; the shown code does not
            // check Data for null first.
            return new AssessmentResponses(response.Data);
        }

        public Task<AssessmentResponses> GetAssessmentResponsesAsync(string assessmentId)
        {
            var request = new RestRequest
            {
                Resource = "assessment/{assessmentId}/responses",
                Method = Method.GET,
                RequestFormat = DataFormat.Json
            };
            request.AddUrlSegment("assessmentId", assessmentId);
            Task<IRestResponse<List<AssessmentGradeResponseModel>>> task = _restClient.AuthenticateAndExecuteTaskAsync<List<AssessmentGradeResponseModel>>(request, _accessTokenProvider);
            return task.ContinueAndPropagateExceptions(response =>
                                                           {
                                                               HandleErrorResponses(response, HttpStatusCode.OK);
                                                               return new AssessmentResponses(response.Data);
                                                           });
        }

        /// <summary>
        /// Fetches the analytics report for the given assessment ID and returns the deserialized
        /// AnalyticsReportResponse; only 200 counts as success.
        /// </summary>
        public AnalyticsReportResponse GetAnalyticsReport(string id)
        {
            var request = new RestRequest
            {
                Resource = "assessment/{id}/reports/analytics",
                Method = Method.GET,
                RequestFormat = DataFormat.Json
            };
            request.AddUrlSegment("id", id);
            var response = _restClient.Execute<AnalyticsReportResponse>(request);

            HandleErrorResponses(response, HttpStatusCode.OK);

            return response.Data;
        }

        public Task<AnalyticsReportResponse> GetAnalyticsReportAsync(string id)
        {
            var request = new RestRequest
            {
                Resource = "assessment/{id}/reports/analytics",
                Method = Method.GET,
                RequestFormat = DataFormat.Json
            };
            request.AddUrlSegment("id", id);
            Task<IRestResponse<AnalyticsReportResponse>> task = _restClient.AuthenticateAndExecuteTaskAsync<AnalyticsReportResponse>(request, _accessTokenProvider);
            return task.ContinueAndPropagateExceptions(response =>
                                                           {
                                                               HandleErrorResponses(response, HttpStatusCode.OK);

                                                               return response.Data;
                                                           });
        }


        /// <summary>
        /// Creation must answer 201 Created; a 200 reply still raises AssessmentApiException.
        /// </summary>
        public CreateAssessmentResponseModel CreateAssessment(CreateAssessmentModel createAssessmentModel)
        {
            IRestRequest request = GenerateCreateAssessmentWebRequest(createAssessmentModel);
            var response = _restClient.Execute<CreateAssessmentResponseModel>(request);

            HandleErrorResponses(response, HttpStatusCode.Created);

            return response.Data;
        }

        public Task<CreateAssessmentResponseModel> CreateAssessmentAsync(CreateAssessmentModel createAssessmentModel)
        {
            IRestRequest request = GenerateCreateAssessmentWebRequest(createAssessmentModel);
            Task<IRestResponse<CreateAssessmentResponseModel>> task = _restClient.AuthenticateAndExecuteTaskAsync<CreateAssessmentResponseModel>(request, _accessTokenProvider);
            return task.ContinueAndPropagateExceptions(response =>
                                                           {
                                                               HandleErrorResponses(response, HttpStatusCode.Created);
                                                               return response.Data;
                                                           });
        }

        /// <summary>
        /// Copies six fields of the model into a CreateAssessmentRequest, so only those are sent in
        /// the JSON body. The multiplexing header is added only when a hint has been set.
        /// </summary>
        private IRestRequest GenerateCreateAssessmentWebRequest(CreateAssessmentModel createAssessmentModel)
        {
            var payload = new CreateAssessmentRequest
                          {
                              StorageMediaId = createAssessmentModel.StorageMediaId,
                              Title = createAssessmentModel.Title,
                              Email = createAssessmentModel.Email,
                              GatherViewersIdentity = createAssessmentModel.GatherViewersIdentity,
                              ShareUrl = createAssessmentModel.ShareUrl,
                              EmbedUrl = createAssessmentModel.EmbedUrl
                          };

            var request = new RestRequest
                              {
                                  Resource = "assessment",
                                  Method = Method.POST,
                                  RequestFormat = DataFormat.Json
                              };
            request.AddBody(payload);
            if (AssessmentMultiplexingHint != null)
            {
                request.AddHeader(AssessmentMultiplexingHint.GetName(), AssessmentMultiplexingHint.GetValue());
            }

            return request;
        }

        /// <summary>
        /// The keepAnalytics flag is placed in the query string through a URL segment;
        /// bool.ToString with the invariant culture yields "True" or "False".
        /// </summary>
        public bool DeleteAssessment(string assessmentId, bool keepAnalytics)
        {
            var request = new RestRequest
                {
                    Resource = "assessment/{assessmentId}?keepAnalytics={keepAnalytics}",
                    Method = Method.DELETE,
                    RequestFormat = DataFormat.Json
                };
            request.AddUrlSegment("assessmentId", assessmentId);
            request.AddUrlSegment("keepAnalytics", keepAnalytics.ToString(CultureInfo.InvariantCulture));
            var response = _restClient.Execute(request);

            // This API endpoint is a dependency of another service and may return a 404 if
            // the Assessment for a given StorageMediaId has already been deleted.
            // Return false to instead of throwing in this situation to support this use case.
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                // A 404 whose JSON body carries a non-empty "code" property makes the method
                // return false. A 404 without it falls through to HandleErrorResponses and raises
                // AssessmentNotFoundException. An empty or non-JSON 404 body makes JObject.Parse
                // throw instead.
                JObject responseJson = JObject.Parse(response.Content);
                if(!string.IsNullOrEmpty(responseJson.Value<string>("code")))
                {
                    return false;
                }
            }

            // Success requires 204 NoContent; a 200 reply raises AssessmentApiException.
            HandleErrorResponses(response, HttpStatusCode.NoContent);

            return true;
        }

        /// <summary>
        /// Same flow as DeleteAssessment, run inside the continuation, so the returned task
        /// completes with false, true or the thrown exception.
        /// </summary>
        public Task<bool> DeleteAssessmentAsync(string assessmentId, bool keepAnalytics)
        {
            var request = new RestRequest
            {
                Resource = "assessment/{assessmentId}?keepAnalytics={keepAnalytics}",
                Method = Method.DELETE,
                RequestFormat = DataFormat.Json
            };
            request.AddUrlSegment("assessmentId", assessmentId);
            request.AddUrlSegment("keepAnalytics", keepAnalytics.ToString(CultureInfo.InvariantCulture));
            Task<IRestResponse> task = _restClient.AuthenticateAndExecuteTaskAsync(request, _accessTokenProvider);
            return task.ContinueAndPropagateExceptions(response =>
                                                           {
                                                               // This API endpoint is a dependency of another service and may return a 404 if
                                                               // the Assessment for a given StorageMediaId has already been deleted.
                                                               // Return false to instead of throwing in this situation to support this use case.
                                                               if (response.StatusCode == HttpStatusCode.NotFound)
                                                               {
                                                                   var responseJson = JObject.Parse(response.Content);
                                                                   if (!string.IsNullOrEmpty(responseJson.Value<string>("code")))
                                                                   {
                                                                       return false;
                                                                   }
                                                               }

                                                               HandleErrorResponses(response, HttpStatusCode.NoContent);

                                                               return true;
                                                           });
        }

        /// <summary>
        /// Sends a PUT to the assessment with the new owner's ID as the body and expects 200.
        /// </summary>
        public void TransferAssessmentOwnership(string assessmentId, string newOwnerObsaDexId)
        {
            RestRequest request = CreateTransferRequest(assessmentId, newOwnerObsaDexId);
            IRestResponse response = _restClient.Execute(request);
            HandleErrorResponses(response, HttpStatusCode.OK);
        }

        public Task TransferAssessmentOwnershipAsync(string assessmentId, string newOwnerObsaDexId)
        {
            RestRequest request = CreateTransferRequest(assessmentId, newOwnerObsaDexId);
            Task<IRestResponse> task = _restClient.AuthenticateAndExecuteTaskAsync(request, _accessTokenProvider);
            return task.ContinueAndPropagateExceptions(response =>
                                                           {
                                                               HandleErrorResponses(response, HttpStatusCode.OK);
                                                               // Returning the response only gives the continuation
                                                               // a value; the method exposes a plain Task.
                                                               return response;
                                                           });
        }

        /// <summary>
        /// With JSON format, AddBody serializes the bare string as a JSON string literal, so the ID
        /// goes out in quotes.
        /// </summary>
        private static RestRequest CreateTransferRequest(string assessmentId, string newOwnerObsaDexId)
        {
            var request = new RestRequest("assessment/{assessmentId}", Method.PUT)
            {
                RequestFormat = DataFormat.Json
            };
            request.AddUrlSegment("assessmentId", assessmentId);
            request.AddBody(newOwnerObsaDexId);

            return request;
        }

        /// <summary>
        /// Unauthorized and NotFound are checked before the expected list, so they always throw
        /// their specific exceptions even if a caller listed them. Any other status not in expected
        /// raises AssessmentApiException; for example, 201 on a GET fails.
        /// </summary>
        private static void HandleErrorResponses(IRestResponse response, params HttpStatusCode[] expected)
        {
            switch (response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    throw new UnauthorizedException(response.ToErrorString());
                case HttpStatusCode.NotFound:
                    throw new AssessmentNotFoundException(response.ToErrorString());
            }

            if (!expected.ToList().Contains(response.StatusCode))
            {
                throw new AssessmentApiException(response.ToErrorString());
            }
        }
    }
}
