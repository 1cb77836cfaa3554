/*
 * Requests registration tokens from the service by POSTing to account/RegistrationToken,
 * optionally with a validity period, a use limit, or both. Each public overload only builds an
 * anonymous body and hands it to one of two private senders, one blocking and one task-returning.
 * Both senders build the same request, send it with the shared RestClient and pass the response
 * through HandleErrors before returning the deserialized RegistrationToken. Errors reach callers
 * as PresentApiException.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading.Tasks;
using RestSharp;
using ObsaDex.CloudServices.Api.Apis.Presentation.Model;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    public class AccountApi : BaseApi, IAccountApi
    {
        public AccountApi(IOauth2AccessTokenProvider accessTokenProvider, ApiConfig config)
            : base(accessTokenProvider, config, "api/v1", true)
        {
        }

        /// <summary>
        /// Get a registration token using the current user's id
        /// </summary>
        public RegistrationToken GetRegistrationToken() => PostRegistrationToken();

        /// <summary>
        /// Get a registration token using the current user's id, asynchronously
        /// </summary>
        public Task<RegistrationToken> GetRegistrationTokenAsync() => PostRegistrationTokenAsync();

        /// <summary>
        /// Hours go out as an invariant-culture string, so 90 minutes becomes "1.5" whatever the
        /// thread culture, never "1,5". No range check is made here, so a zero or negative span is
        /// sent as given.
        /// </summary>
        public RegistrationToken GetRegistrationToken(TimeSpan validFor) =>
            PostRegistrationToken(
                new
                {
                    ValidForHours = validFor.TotalHours.ToString(CultureInfo.InvariantCulture)
                });

        public Task<RegistrationToken> GetRegistrationTokenAsync(TimeSpan validFor) =>
            PostRegistrationTokenAsync(
                new
                {
                    ValidForHours = validFor.TotalHours.ToString(CultureInfo.InvariantCulture)
                });

        /// <summary>
        /// The count is sent as a decimal string, e.g. 3 becomes "3". Because the parameter is
        /// uint, it can't be negative.
        /// </summary>
        public RegistrationToken GetRegistrationToken(uint maxUses) =>
            PostRegistrationToken(
                new
                {
                    MaxUses = maxUses.ToString(CultureInfo.InvariantCulture)
                });

        public Task<RegistrationToken> GetRegistrationTokenAsync(uint maxUses) =>
            PostRegistrationTokenAsync(
                new
                {
                    MaxUses = maxUses.ToString(CultureInfo.InvariantCulture)
                });

        /// <summary>
        /// Both limits travel in one body, so the server receives e.g. ValidForHours "24" and
        /// MaxUses "5" together.
        /// </summary>
        public RegistrationToken GetRegistrationToken(TimeSpan validFor, uint maxUses) =>
            PostRegistrationToken(
                new
                {
                    ValidForHours = validFor.TotalHours.ToString(CultureInfo.InvariantCulture), 
                    MaxUses = maxUses.ToString(CultureInfo.InvariantCulture)
                });

        public Task<RegistrationToken> GetRegistrationTokenAsync(TimeSpan validFor, uint maxUses) =>
            PostRegistrationTokenAsync(
                new
                {
                    ValidForHours = validFor.TotalHours.ToString(CultureInfo.InvariantCulture), 
                    MaxUses = maxUses.ToString(CultureInfo.InvariantCulture)
                });

        private RegistrationToken PostRegistrationToken(object requestBody = null)
        {
            var request = CreateRequest("account/RegistrationToken", Method.POST);
            
            // for some reason RestSharp looks at content type to determine serialization type
            // default is application/json
            request.RequestFormat = DataFormat.Json;
            // The parameterless overloads pass null, so they post with no body at all.
            if (requestBody != null)
            {
                request.AddBody(requestBody);
            }
            var response = RestClient.Execute<RegistrationToken>(request);
            // Transport or deserialization failures and error status codes throw here.
            HandleErrors(response);
            // Reached only when HandleErrors found neither a client exception nor an unsuccessful
            // status.
            return response.Data;
        }

        private Task<RegistrationToken> PostRegistrationTokenAsync(object requestBody = null)
        {
            var request = CreateRequest("account/RegistrationToken", Method.POST);
            
            // for some reason RestSharp looks at content type to determine serialization type
            // default is application/json
            request.RequestFormat = DataFormat.Json;
            if (requestBody != null)
            {
                request.AddBody(requestBody);
            }
            Task<IRestResponse<RegistrationToken>> task = RestClient.ExecuteTaskAsync<RegistrationToken>(request);
            // The continuation runs the same checks as the blocking path, so the task yields Data
            // only for a successful, error-free response.
            return task.ContinueAndPropagateExceptions(response =>
            {
                HandleErrors(response);
                return response.Data;
            });
        }

        private static void HandleErrors(IRestResponse<RegistrationToken> response)
        {
            // Checked before the status so that a transport or deserialization failure keeps its
            // original exception as the inner exception.
            if (response.ErrorException != null)
            {
                throw new PresentApiException(
                    $"registration token request failed: {response.ErrorException.Message}", response.ErrorException);
            }
            // Any status RestSharp does not count as successful throws, with only the status code
            // in the message.
            if (!response.IsSuccessful)
            {
                throw new PresentApiException($"registration token request failed with status code: {response.StatusCode}");
            }
        }
    }
}
