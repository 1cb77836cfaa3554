/*
 * Creates each presentation API by passing it the caller's token provider and the ApiConfig stored
 * at construction. The token provider can differ on every call, but the configuration stays fixed
 * for the factory's life. Nothing is cached between calls.
 */
using ObsaDex.CloudServices.Api.OAuth;

namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    /// <summary>
    /// Builds the presentation APIs on one configuration. Each call returns a new instance.
    /// </summary>
    public class PresentApiFactory : IPresentApiFactory
    {
        /// <summary>
        /// Readonly, so every API this factory makes receives the configuration that was given to
        /// the constructor.
        /// </summary>
        private readonly ApiConfig _config;

        /// <summary>
        /// Stores the config as given; no other setup happens here.
        /// </summary>
        public PresentApiFactory(ApiConfig config)
        {
            _config = config;
        }

        public IAccountApi CreateAccountApi(IOauth2AccessTokenProvider accessTokenProvider)
        {
            return new AccountApi(accessTokenProvider, _config);
        }

        public IEntitlementsApi CreateEntitlementsApi(IOauth2AccessTokenProvider accessTokenProvider)
        {
            return new EntitlementsApi(accessTokenProvider, _config);
        }

        public IMediaApi CreateMediaApi(IOauth2AccessTokenProvider accessTokenProvider)
        {
            return new MediaApi(accessTokenProvider, _config);
        }

        public IShareApi CreateShareApi(IOauth2AccessTokenProvider accessTokenProvider)
        {
            return new ShareApi(accessTokenProvider, _config);
        }

        public IUserApi CreateUserApi(IOauth2AccessTokenProvider accessTokenProvider)
        {
            return new UserApi(accessTokenProvider, _config);
        }
    }
}
