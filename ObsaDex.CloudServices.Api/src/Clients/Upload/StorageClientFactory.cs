/*
 * Creates StorageClient instances for one storage base URL, each bound to the token provider
 * passed in. The second overload also copies the config's multiplexing hint onto the new client.
 */
using ObsaDex.CloudServices.Api.OAuth;

namespace ObsaDex.CloudServices.Api.Clients.Upload
{
    /// <summary>
    /// Makes storage clients for one storage URL.
    /// </summary>
    public class StorageClientFactory : IStorageClientFactory
    {
        private readonly string _baseStorageUrl;

        public StorageClientFactory(string baseStorageUrl)
        {
            _baseStorageUrl = baseStorageUrl;
        }

        public IStorageClient Create(IOauth2AccessTokenProvider accessTokenProvider)
        {
            return new StorageClient(accessTokenProvider, _baseStorageUrl);
        }

        public IStorageClient Create(IOauth2AccessTokenProvider accessTokenProvider, StorageClientConfig storageClientConfig)
        {
            var storageClient = Create(accessTokenProvider);
            // The hint is copied as given, so a config with no hint sets the client's hint to
            // null.
            storageClient.MultiplexingHint = storageClientConfig.MultiplexingHint;
            return storageClient;
        }
    }
}
