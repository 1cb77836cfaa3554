/*
 * Reads the service instance's description and client id from the instanceinformation endpoint,
 * with the base class built without a token provider. The blocking and task-based calls build
 * identical GET requests and accept only a 200 response.
 */
using System.Net;
using System.Threading.Tasks;
using RestSharp;
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    public class InstanceApi : BaseApi, IInstanceApi
    {
        public InstanceApi(ApiConfig apiConfig)
            : base(null, apiConfig, "api/v1", false) { }

       public ServerInformation GetServerInformation()
        {
            var request = new RestRequest
            {
                Resource = "instanceinformation",
                Method = Method.GET,
                RequestFormat = DataFormat.Json
            };

            var response = RestClient.Execute<ServerInformation>(request);

            // Any other outcome throws, including a transport failure that leaves no HTTP status.
            // The message carries the status, raw body and client exception text together.
            if (response.StatusCode == HttpStatusCode.OK)
                return response.Data;

            throw new PresentApiException($"Unexpected response when attempting to retrieve server information. Status code: {response.StatusCode}, Response: {response.Content}, Client exception: {response.ErrorException}");
        }

        public Task<ServerInformation> GetServerInformationAsync()
        {
            var request = new RestRequest
            {
                Resource = "instanceinformation",
                Method = Method.GET,
                RequestFormat = DataFormat.Json
            };

            var task = RestClient.ExecuteTaskAsync<ServerInformation>(request);
            // The continuation applies the same 200-only rule as the blocking method.
            return task.ContinueAndPropagateExceptions(response =>
            {
                if (response.StatusCode == HttpStatusCode.OK)
                    return response.Data;

                throw new PresentApiException($"Unexpected response when attempting to retrieve server information. Status code: {response.StatusCode}, Response: {response.Content}, Client exception: {response.ErrorException}");
            });
        }
    }

    /// <summary>
    /// RestSharp fills these properties from the JSON response by name.
    /// </summary>
    public class ServerInformation
    {
        public string InstanceDescription { get; set; }
        public string ClientId { get; set; }
    }
}
