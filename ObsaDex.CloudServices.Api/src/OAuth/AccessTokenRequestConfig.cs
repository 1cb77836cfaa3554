/*
 * Holds the values a token request is built from; the setters are private, so the properties are
 * fixed once the constructor runs.
 */
using System;
using System.Collections.Generic;

namespace ObsaDex.CloudServices.Api.OAuth
{
    /// <summary>
    /// The client credentials, token server and scopes that a token provider requests tokens with.
    /// </summary>
    public class AccessTokenRequestConfig
    {
        public string ClientId { get; private set; }
        public string ClientSecret { get; private set; }
        public string StsBaseUrl { get; private set; }
        public Uri RedirectUri { get; private set; }
        public IEnumerable<string> Scopes { get; private set; }

        /// <summary>
        /// Stores each argument as given, with no checks: a null argument leaves its property null,
        /// and Scopes keeps the passed array itself.
        /// </summary>
        public AccessTokenRequestConfig(string clientId, string clientSecret, string stsBaseUrl, Uri redirectUri, string[] scopes)
        {
            ClientId = clientId;
            ClientSecret = clientSecret;
            StsBaseUrl = stsBaseUrl;
            RedirectUri = redirectUri;
            Scopes = scopes;
        }
    }
}
