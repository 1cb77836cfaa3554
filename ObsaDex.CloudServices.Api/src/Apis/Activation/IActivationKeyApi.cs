/*
 * Declares activation-key operations for a given user id: add a key, delete a key, list the user's
 * keys and look up one key. Each comes as a blocking call and a Task-returning twin.
 */
using System.Threading.Tasks;

namespace ObsaDex.CloudServices.Api.Apis.Activation
{
    public interface IActivationKeyApi
    {
        void AddKey(string obsaDexId, string key);
        Task AddKeyAsync(string obsaDexId, string key);
        void DeleteKey(string obsaDexId, string key);
        Task DeleteKeyAsync(string obsaDexId, string key);
        UserKeys GetKeys(string obsaDexId);
        Task<UserKeys> GetKeysAsync(string obsaDexId);
        KeyItem GetKeyInfo(string obsaDexId, string key);
        Task<KeyItem> GetKeyInfoAsync(string obsaDexId, string key);
    }
}
