using System;

namespace ObsaDex.CloudServices.Api.OAuth
{
    /// <summary>
    /// A one-time token that a token provider can exchange for a token pair, until it expires.
    /// </summary>
    public class ObsaDexSignInToken
    {
        public string Token { get; set; }
        public DateTime ExpirationDate { get; set; }
    }
}
