using System.Collections.Generic;

namespace ObsaDex.CloudServices.Api.Clients.Upload
{
    /// <summary>
    /// Groups consecutive chunks into batches of at most chunksPerRequest. Batches are made as
    /// they are enumerated, so chunks are read only when their batch is reached.
    /// </summary>
    internal class ChunkBatcher : IChunkBatcher
    {
        private readonly uint _chunksPerRequest;

        public ChunkBatcher(uint chunksPerRequest)
        {
            _chunksPerRequest = chunksPerRequest;
        }

        public IEnumerable<IChunkBatch> PartitionChunksIntoBatches(IEnumerable<ChunkData> chunkData)
        {
            var batch = new List<ChunkData>();
            foreach (var chunk in chunkData)
            {
                batch.Add(chunk);
                if (batch.Count == _chunksPerRequest)
                {
                    yield return new MultipleChunkBatch(batch);
                    batch = new List<ChunkData>();
                }
            }

            if (batch.Count > 0)
            {
                yield return new MultipleChunkBatch(batch);
            }
        }
    }
}
