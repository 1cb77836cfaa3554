/*
 * Describes a stored token with its creation time, scope, access and refresh tokens, type,
 * lifetime, and account fields, convertible into an ObsaDexAccessToken.
 */
using System;
using ObsaDex.CloudServices.Api.OAuth;

namespace SharedLibrary.Product.Services.Model
{
        public interface IToken
    {
        DateTime CreationTime { get; set; }

        string Scope { get; set; }

        string AccessToken { get; set; }

        string TokenType { get; set; }

        int ExpiresIn { get; set; }

        string RefreshToken { get; set; }

        string ObsadexId { get; set; }

        string EmailAddress { get; set; }

        string DisplayName { get; set; }

        /// <summary>
        /// IsActivated is typed as a string, not a bool, so callers compare its text.
        /// </summary>
        string IsActivated { get; set; }

        ObsaDexAccessToken ToObsaDexAccessToken();
    }
}
