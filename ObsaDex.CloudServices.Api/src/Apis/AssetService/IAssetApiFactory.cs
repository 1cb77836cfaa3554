using ObsaDex.CloudServices.Api.OAuth;

namespace ObsaDex.CloudServices.Api.Apis.AssetService
{
    /// <summary>
    /// Makes the asset and collection APIs, with a token provider or without one.
    /// </summary>
    public interface IAssetApiFactory
    {
        IAssetApi CreateAssetApi();
        IAssetApi CreateAssetApi(IOauth2AccessTokenProvider accessTokenProvider);
        ICollectionApi CreateCollectionApi();
        ICollectionApi CreateCollectionApi(IOauth2AccessTokenProvider accessTokenProvider);
    }
}
