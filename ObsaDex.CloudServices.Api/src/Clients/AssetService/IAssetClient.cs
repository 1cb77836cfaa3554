/*
 * Declares calls on asset collections, which are named by a string, and on the assets inside them,
 * which are keyed by collection name plus asset key. Listing, creating and deleting collections
 * each come as a blocking and task-based pair. All the asset calls are blocking only.
 */
namespace ObsaDex.CloudServices.Api.Clients.AssetService {

   using System.Collections.Generic;
   using System.Threading.Tasks;
   using ObsaDex.CloudServices.Api.Models.AssetService;
   using Asset = ObsaDex.CloudServices.Api.Models.AssetService.Asset;

   public interface IAssetClient {

      List<AssetCollection> GetAllCollections();

      Task<List<AssetCollection>> GetAllCollectionsAsync();

      void CreateCollection(string name, string title, string description);

      Task CreateCollectionAsync(string name, string title, string description);

      void DeleteCollection(string name);

      Task DeleteCollectionAsync(string name);

      Asset GetAsset(string collectionName, string assetKey);

      List<Asset> GetAssetsInCollection(string collectionName);

      /// <summary>
      /// This overload also takes a filter string, whose syntax this interface does not define.
      /// </summary>
      List<Asset> GetAssetsInCollection(string collectionName, string filter);

      /// <summary>
      /// The new asset gets a start date, an end date and string content, and the created Asset is
      /// returned.
      /// </summary>
      Asset CreateAsset(string collectionName, string assetName, System.DateTime startDate, System.DateTime endDate, string content);

      void DeleteAsset(string collectionName, string assetKey);
   }
}
