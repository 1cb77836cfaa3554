/*
 * Declares the client that uploads files to ObsaDex storage and manages stored files by ID. An
 * upload starts from a file path, or from a stream plus a file name. It can be a main file or a
 * supporting file that is tied to a parent file ID and a type, and each upload returns an
 * ObsaDexFile. Three settable properties sit beside the upload calls: chunks per request, whether
 * to generate an assessment, and a multiplexing hint. Two events carry progress and completion.
 * The other calls get a content URI, copy a file, create a file from a URL or from a destination
 * and publish ID, check whether a file is complete, delete a file, and change its owner.
 */
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.Clients.Upload {

   using System;
   using System.IO;
   using System.Threading;
   using System.Threading.Tasks;
   using ObsaDex.CloudServices.Api.Models;

   public interface IStorageClient {

      /// <summary>
      /// The property is unsigned, so a negative chunk count cannot be set.
      /// </summary>
      uint ChunksPerRequest { get; set; }

      bool ShouldGenerateAssessment { get; set; }

      IMultiplexingHint MultiplexingHint { get; set; }


      /// <summary>
      /// Path uploads come in three forms: blocking, task-based, and task-based with a
      /// CancellationToken.
      /// </summary>
      ObsaDexFile Upload(
         string filePath
      );

      Task<ObsaDexFile> UploadAsync(
         string filePath
      );

      Task<ObsaDexFile> UploadAsync(
         string filePath,
         CancellationToken token
      );


      /// <summary>
      /// A stream upload takes a separate file name, because the Stream base class exposes no name
      /// of its own.
      /// </summary>
      ObsaDexFile Upload(
         Stream stream,
         string fileName
      );

      Task<ObsaDexFile> UploadAsync(
         Stream stream,
         string fileName
      );

      Task<ObsaDexFile> UploadAsync(
         Stream stream,
         string fileName,
         CancellationToken token
      );


      /// <summary>
      /// A supporting file refers to its parent by file ID, and its kind is given as a free string.
      /// </summary>
      ObsaDexFile UploadSupportingFile(
         string filePath,
         string parentFileId,
         string supportingFileType
      );

      Task<ObsaDexFile> UploadSupportingFileAsync(
         string filePath,
         string parentFileId,
         string supportingFileType
      );  
      
      Task<ObsaDexFile> UploadSupportingFileAsync(
         string filePath,
         string parentFileId,
         string supportingFileType,
         CancellationToken token
      );

      ObsaDexFile UploadSupportingFile(
         Stream stream,
         string fileName,
         string parentFileId,
         string supportingFileType
      );

      Task<ObsaDexFile> UploadSupportingFileAsync(
         Stream stream,
         string fileName,
         string parentFileId,
         string supportingFileType
      );

      Task<ObsaDexFile> UploadSupportingFileAsync(
         Stream stream,
         string fileName,
         string parentFileId,
         string supportingFileType,
         CancellationToken token
      );

      /// <summary>
      /// Returns a Uri to a stored file's content, looked up by file ID.
      /// </summary>
      Uri GetContentUri( 
         string fileId
      );

      Task<Uri> GetContentUriAsync(
         string fileId
      );

      /// <summary>
      /// The copy is identified only by the existing file's ID, and the new ObsaDexFile is
      /// returned.
      /// </summary>
      ObsaDexFile CopyFile(
         string existingFileId
      );

      Task<ObsaDexFile> CopyFileAsync(
         string existingFileId
      );

      /// <summary>
      /// The URL-based creation comes in three forms: URL only, URL with content type, and URL with
      /// file name and content type.
      /// </summary>
      ObsaDexFile CreateFileFromUrl(
         string fileUrl
      );

      Task<ObsaDexFile> CreateFileFromUrlAsync(
         string fileUrl
      );

      ObsaDexFile CreateFileFromUrl(
         string fileUrl,
         string contentType
      );

      Task<ObsaDexFile> CreateFileFromUrlAysnc(
         string fileUrl,
         string contentType
      );

      ObsaDexFile CreateFileFromUrl(
         string fileUrl,
         string fileName,
         string contentType
      );

      Task<ObsaDexFile> CreateFileFromUrlAsync(
         string fileUrl,
         string fileName,
         string contentType
      );

      /// <summary>
      /// A file can also be created from a destination ID paired with a publish ID rather than from
      /// content.
      /// </summary>
      ObsaDexFile CreateFileFromDestinationAndPublishId(
         string destinationId,
         string publishId
      );

      Task<ObsaDexFile> CreateFileFromDestinationAndPublishIdAsync(
         string destinationId,
         string publishId
      );

      /// <summary>
      /// Reports, by file ID, whether the stored file is complete.
      /// </summary>
      bool IsFileComplete(
         string fileId
      );

      Task<bool> IsFileCompleteAsync(
         string fileId
      );

      void DeleteFile(
         string fileId
      );

      Task DeleteFileAsync(
         string fileId
      );

      /// <summary>
      /// Subscribers get progress and completion through standard EventHandler signatures with
      /// their own event-args types.
      /// </summary>
      event EventHandler<UploadProgressEventArgs> UploadProgressChanged;

      event EventHandler<UploadCompletedEventArgs> UploadCompleted;

      /// <summary>
      /// Moves the file to another ObsaDex ID and returns the updated metadata.
      /// </summary>
      FileMetadata ChangeFileOwner(
         string fileId,
         string newObsaDexId
      );

      /// <summary>
      /// This is the task-based twin of ChangeFileOwner, with the same file ID and new owner
      /// arguments.
      /// </summary>
      Task<FileMetadata> ChangeFileOwnerAsync(
         string fileId,
         string newObsaDexId
      );
   }
}
