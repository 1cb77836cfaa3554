/*
 * Uploads a group of chunks in one storage call. Each chunk becomes a metadata key of index and
 * size mapped to an in-memory stream, and the whole set is sent under the first chunk's file id.
 * Storage errors become UploadFailedException, and Size sums the chunk sizes on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SystemWrapper.IO;
using ObsaDex.CloudServices.Api.Apis.Upload;
using ObsaDex.CloudServices.Api.Models;

namespace ObsaDex.CloudServices.Api.Clients.Upload
{
	internal class MultipleChunkBatch : IChunkBatch
	{
		private readonly IEnumerable<ChunkData> _chunkData;

		public MultipleChunkBatch(IEnumerable<ChunkData> chunkData)
		{
			_chunkData = chunkData;
		}

		public void UploadTo(IObsaDexStorageApi storageApi)
		{
			Dictionary<ChunkMetadata, IStreamWrap> chunkDataStreams = _chunkData.ToDictionary(
				chunkData => new ChunkMetadata { Index = chunkData.Index, SizeInBytes = chunkData.Size },
				chunkData => (IStreamWrap) new MemoryStreamWrap(chunkData.GetChunkStream()));

			try
			{
				// An empty batch makes First throw InvalidOperationException, which is not
				// wrapped.
				var firstChunk = _chunkData.First();
				var fileId = firstChunk.FileId;
				storageApi.UploadFileChunkMultiple(fileId, chunkDataStreams);
			}
			catch (StorageApiException e)
			{
				throw new UploadFailedException(e.Message, e);
			}
		}

		public long Size
		{
			get { return _chunkData.Sum(data => data.Size); }
		}
	}
}
