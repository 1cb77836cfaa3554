using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ObsaDex.CloudServices.Api.Models;

namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    /// <summary>
    /// Thrown when a file cannot be completed because chunks are missing; carries those chunks.
    /// </summary>
    [Serializable]
    public class MissingChunksException : Exception
    {
        public MissingChunksException(List<ChunkMetadata> missingChunks)
            : base(string.Format("{0} chunks are missing", missingChunks == null ? 0 : missingChunks.Count))
        {
            MissingChunks = missingChunks;
        }

        protected MissingChunksException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        [field: NonSerialized]
        public List<ChunkMetadata> MissingChunks { get; private set; }
    }
}
