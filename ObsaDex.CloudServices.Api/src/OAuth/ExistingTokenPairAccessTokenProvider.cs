using System.Threading.Tasks;

namespace ObsaDex.CloudServices.Api.OAuth
{
    /// <summary>
    /// This class should be used when an access and refresh token pair is already available to use
    /// for authorization to the SOLVOFEN api
    /// </summary>
    public class ExistingTokenPairAccessTokenProvider : AbstractTokenProvider
    {
        /// <summary>
        /// The given pair is cached straight away, so GetAccessToken only refreshes it and never
        /// requests a new one.
        /// </summary>
        public ExistingTokenPairAccessTokenProvider(AccessTokenRequestConfig config, ObsaDexAccessToken solvofenAccessToken)
            : base(config)
        {
            _obsaDexAccessToken = solvofenAccessToken;
        }

        /// <summary>
        /// Returns the pair passed to the constructor; there is nothing else to request.
        /// </summary>
        protected override ObsaDexAccessToken GetObsaDexAccessToken()
        {
            return _obsaDexAccessToken;
        }

        protected override Task<ObsaDexAccessToken> GetObsaDexAccessTokenAsync()
        {
            var tcs = new TaskCompletionSource<ObsaDexAccessToken>();
            tcs.SetResult(_obsaDexAccessToken);
            return tcs.Task;
        }
    }
}
