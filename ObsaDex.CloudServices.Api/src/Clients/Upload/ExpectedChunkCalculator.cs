using System.Collections.Generic;
using ObsaDex.CloudServices.Api.Models;

namespace ObsaDex.CloudServices.Api.Clients.Upload
{
    /// <summary>
    /// Splits a file's length into chunks of chunkSize; the last chunk holds the remainder, and an
    /// empty file has none.
    /// </summary>
    internal class ExpectedChunkCalculator
    {
        private readonly int _chunkSize;

        public ExpectedChunkCalculator(int chunkSize)
        {
            _chunkSize = chunkSize;
        }

        public List<ChunkMetadata> Calculate(long totalBytes)
        {
            var chunks = new List<ChunkMetadata>();
            for (long index = 0; index * _chunkSize < totalBytes; index++)
            {
                var remaining = totalBytes - index * _chunkSize;
                chunks.Add(new ChunkMetadata { Index = index, SizeInBytes = remaining < _chunkSize ? (int)remaining : _chunkSize });
            }
            return chunks;
        }
    }
}
