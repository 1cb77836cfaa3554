/*
 * Splits upload chunk data into batches. Each batch reports a long Size and uploads itself to an
 * IObsaDexStorageApi.
 */
namespace ObsaDex.CloudServices.Api.Clients.Upload {

   using ObsaDex.CloudServices.Api.Apis.Upload;
   using System.Collections.Generic;

   internal interface IChunkBatch {

      long Size { get; }

      void UploadTo(IObsaDexStorageApi storageApi);
   }

   internal interface IChunkBatcher {

      IEnumerable<IChunkBatch> PartitionChunksIntoBatches(
         IEnumerable<ChunkData> chunkData
      );
   }
}
