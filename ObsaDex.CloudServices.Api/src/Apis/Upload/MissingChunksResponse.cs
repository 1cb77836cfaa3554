using System.Collections.Generic;
using ObsaDex.CloudServices.Api.Models;

namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    /// <summary>
    /// The chunks the storage service has not received when asked to complete a file.
    /// </summary>
    public class MissingChunksResponse
    {
        public List<ChunkMetadata> MissingChunks { get; set; }
    }
}
