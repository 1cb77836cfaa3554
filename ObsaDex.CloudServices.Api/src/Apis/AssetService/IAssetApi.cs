/*
 * Declares asset calls that address an asset by collection name and asset key. They fetch one
 * asset, list a collection's assets through an optional filter that defaults to null, create an
 * asset from a request, and delete one. Each call has blocking and Task forms.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Models.AssetService;

namespace ObsaDex.CloudServices.Api.Apis.AssetService
{
    public interface IAssetApi
    {
        Asset GetAsset(string collectionName, string assetKey);
        Task<Asset> GetAssetAsync(string collectionName, string assetKey);
        List<Asset> GetAssetsInCollection(string collectionName, string filter = null);
        Task<List<Asset>> GetAssetsInCollectionAsync(string collectionName, string filter = null);
        Asset CreateAsset(CreateAssetRequest createRequest);
        Task<Asset> CreateAssetAsync(CreateAssetRequest createRequest);
        void DeleteAsset(string collectionName, string assetKey);
        Task DeleteAssetAsync(string collectionName, string assetKey);
    }
}
