/*
 * Builds asset and collection API clients that share the single ApiConfig given at construction.
 * The overloads taking an access token provider pass it to the client; for AssetApi that selects
 * the constructor with the provider and the flag true. The parameterless overloads use the
 * config-only constructors, which for AssetApi pass no provider and false.
 */
namespace ObsaDex.CloudServices.Api.Apis.AssetService {
    using ObsaDex.CloudServices.Api.Apis.Exceptions;
    using ObsaDex.CloudServices.Api.OAuth;

    public class AssetApiFactory : IAssetApiFactory {
        private readonly ApiConfig _config;

        public AssetApiFactory(ApiConfig config) {
            _config = config;
        }

        #region IAssetApiFactory Members

        public IAssetApi CreateAssetApi(IOauth2AccessTokenProvider accessTokenProvider) {
            return new AssetApi(accessTokenProvider, _config);
        }

        public ICollectionApi CreateCollectionApi(IOauth2AccessTokenProvider accessTokenProvider) {
            return new CollectionApi(accessTokenProvider, _config);
        }

        public IAssetApi CreateAssetApi() {
            return new AssetApi(_config);
        }

        public ICollectionApi CreateCollectionApi() {
            return new CollectionApi(_config);
        }

        #endregion
    }
}
