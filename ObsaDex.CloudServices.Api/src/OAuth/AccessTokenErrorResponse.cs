/*
 * Reads an STS token response body and maps its raw "error" and "error_detail" strings onto the
 * enum values that AbstractTokenProvider.HandleErrorsFromResponse branches on.
 */
using Newtonsoft.Json;

namespace ObsaDex.CloudServices.Api.OAuth
{
    public class AccessTokenErrorResponse
    {
        /// <summary>
        /// The raw JSON strings are kept alongside the mapped enums, so serialising the whole
        /// object for an error message shows both.
        /// </summary>
        [JsonProperty(PropertyName = "error")]
        public string ErrorRaw { get; set; }
        [JsonProperty(PropertyName = "error_detail")]
        public string ErrorDetailRaw { get; set; }

        public AccessTokenError Error { get; set; }
        public AccessTokenErrorDetail ErrorDetail { get; set; }

        public static AccessTokenErrorResponse Parse(string content)
        {
            var error = JsonConvert.DeserializeObject<AccessTokenErrorResponse>(content);

            // Unknown or missing codes leave Error at its default, which HandleErrorsFromResponse
            // compares against AccessTokenError.NotSet.
            switch (error.ErrorRaw)
            {
                case "invalid_request":
                    error.Error = AccessTokenError.InvalidRequest;
                    break;
                case "invalid_client":
                    error.Error = AccessTokenError.InvalidClient;
                    break;
                case "invalid_grant":
                    error.Error = AccessTokenError.InvalidGrant;
                    break;
            }

            // The detail is mapped independently of the error code. Only invalid_scope and
            // invalid_user_credentials are recognised, and any other detail string leaves
            // ErrorDetail at its default.
            switch (error.ErrorDetailRaw)
            {
                    case "invalid_scope":
                    error.ErrorDetail = AccessTokenErrorDetail.InvalidScope;
                    break;
                    case "invalid_user_credentials":
                    error.ErrorDetail = AccessTokenErrorDetail.InvalidCredentials;
                    break;
            }
            return error;
        }
    }
}
