using System;

namespace ObsaDex.CloudServices.Api.OAuth
{
    /// <summary>
    /// An access and refresh token pair as the token server issued it, with the time it was read.
    /// </summary>
    public class ObsaDexAccessToken
    {
        public DateTime CreationTime { get; set; }
        public string Scope { get; set; }
        public string AccessToken { get; set; }
        public string TokenType { get; set; }
        /// <summary>
        /// Lifetime in seconds, counted from CreationTime.
        /// </summary>
        public int ExpiresIn { get; set; }
        public string RefreshToken { get; set; }
        public string ObsadexId { get; set; }

        public bool IsExpired()
        {
            return DateTime.UtcNow >= CreationTime.AddSeconds(ExpiresIn);
        }
    }
}
