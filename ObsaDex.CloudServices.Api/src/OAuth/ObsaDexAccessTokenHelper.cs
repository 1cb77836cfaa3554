/*
 * Turns the token server's JSON answer into an ObsaDexAccessToken. A private class maps the
 * snake_case field names, and the time of reading becomes the CreationTime from which IsExpired
 * counts the lifetime.
 */
using System;
using Newtonsoft.Json;

namespace ObsaDex.CloudServices.Api.OAuth
{
    public static class ObsaDexAccessTokenHelper
    {
        /// <summary>
        /// Reads the token server's JSON body and stamps the token with the current UTC time.
        /// </summary>
        public static ObsaDexAccessToken ConvertFromStsTokenResponseBody(string responseBody)
        {
            // Json.NET matches the JsonProperty names, and fields absent from the body keep their
            // defaults. A body without expires_in gives ExpiresIn 0, which IsExpired reports as
            // expired at once.
            var body = JsonConvert.DeserializeObject<StsTokenResponseBody>(responseBody);
            // Expiry counts from when the response was read, not from when it was issued:
            // expires_in 3600 read at time T expires at T + 3600 s UTC.
            return new ObsaDexAccessToken
                       {
                           CreationTime = DateTime.UtcNow,
                           AccessToken = body.AccessToken,
                           TokenType = body.TokenType,
                           ExpiresIn = body.ExpiresIn,
                           RefreshToken = body.RefreshToken,
                           Scope = body.Scope,
                           ObsadexId = body.ObsadexId
                       };
        }

        /// <summary>
        /// Used only as the deserialization target; its values are copied into the public token
        /// type.
        /// </summary>
        private class StsTokenResponseBody
        {
            [JsonProperty(PropertyName = "access_token")]
            public string AccessToken { get; set; }
            [JsonProperty(PropertyName = "token_type")]
            public string TokenType { get; set; }
            [JsonProperty(PropertyName = "expires_in")]
            public int ExpiresIn { get; set; }
            [JsonProperty(PropertyName = "refresh_token")]
            public string RefreshToken { get; set; }
            [JsonProperty(PropertyName = "scope")]
            public string Scope { get; set; }
            [JsonProperty(PropertyName = "obsadex_id")]
            public string ObsadexId { get; set; }
        }
    }
}
