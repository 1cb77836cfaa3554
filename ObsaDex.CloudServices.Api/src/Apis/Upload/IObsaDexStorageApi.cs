/*
 * Declares the storage operations a client uses to upload and manage files. An upload can start
 * from local data, from a URL, or from an existing destination and publish id. Chunks are then
 * sent one at a time or several per call, and the file is completed against the list of chunks it
 * should have. Stored files can also be read, copied, given a new owner or deleted. Every
 * operation has a blocking form and a Task-returning form.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Models;
using SystemWrapper.IO;

namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    internal interface IObsaDexStorageApi
    {
        NewResult NewUpload(NewUploadDetails newUploadDetails);
        Task<NewResult> NewUploadAsync(NewUploadDetails newUploadDetails);
        NewResult NewUploadFromUrl(NewUploadFromUrlDetails newUploadDetails);
        Task<NewResult> NewUploadFromUrlAsync(NewUploadFromUrlDetails newUploadDetails);
        NewResult NewUploadFromDestinationAndPublishId(NewUploadFromDestinationAndPublishDetails newUploadDetails);
        Task<NewResult> NewUploadFromDestinationAndPublishIdAsync(NewUploadFromDestinationAndPublishDetails newUploadDetails);
        FileMetadata ChangeFileOwner(string fileId, string newObsaDexId);
        Task<FileMetadata> ChangeFileOwnerAsync(string fileId, string newObsaDexId);
        /// <summary>
        /// chunkIndex places the chunk within the file, and sizeInBytes says how many bytes of the
        /// stream belong to it.
        /// </summary>
        void UploadFileChunk(string id, long chunkIndex, IStreamWrap stream, int sizeInBytes);
        Task UploadFileChunkAsync(string id, long chunkIndex, IStreamWrap stream, int sizeInBytes);
        /// <summary>
        /// Sends several chunks in one call. Each key gives a chunk's index and size, and its value
        /// is the stream that chunk is read from.
        /// </summary>
        void UploadFileChunkMultiple(string id, IDictionary<ChunkMetadata, IStreamWrap> chunks);
        Task UploadFileChunkMultipleAsync(string id, IDictionary<ChunkMetadata, IStreamWrap> chunks);
        FileMetadata GetFileMetadata(string fileId);
        Task<FileMetadata> GetFileMetadataAsync(string fileId);
        /// <summary>
        /// expectedChunks describes the whole file by chunk index and size, not only the chunks
        /// sent last.
        /// </summary>
        void Complete(string id, List<ChunkMetadata> expectedChunks);
        Task CompleteAsync(string id, List<ChunkMetadata> expectedChunks);
        NewResult CopyFile(CopyFileDetails copyFileDetails);
        Task<NewResult> CopyFileAsync(CopyFileDetails copyFileDetails);
        void DeleteFile(string fileId);
        Task DeleteFileAsync(string fileId);
    }
}
