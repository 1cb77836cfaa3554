/*
 * Declares collection calls: list every collection, create one from a request, and delete one by
 * name. Each comes as a blocking call and a Task-returning twin.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Models.AssetService;

namespace ObsaDex.CloudServices.Api.Apis.AssetService
{
    public interface ICollectionApi
    {
        List<AssetCollection> GetAllCollections();
        Task<List<AssetCollection>> GetAllCollectionsAsync();
        void CreateCollection(CreateCollectionRequest createRequest);
        Task CreateCollectionAsync(CreateCollectionRequest createRequest);
        void DeleteCollection(string name);
        Task DeleteCollectionAsync(string name);
    }
}
