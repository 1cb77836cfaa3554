using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.Clients.Upload
{
    /// <summary>
    /// Settings applied to a storage client when a factory makes it.
    /// </summary>
    public class StorageClientConfig
    {
        public IMultiplexingHint MultiplexingHint { get; set; }
    }
}
