/*
 * Declares a client for captures: listing them in pages, reading one by publish id, publishing a
 * local file, adding an already stored file by file id, and deleting one. Files are uploaded to
 * storage asynchronously, with progress and completion reported through the two events.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api;
using ObsaDex.CloudServices.Api.Apis.Library.Model;
using ObsaDex.CloudServices.Api.Clients.Upload;

namespace SharedLibrary.Product.Services.Captures
{
    public interface ICapturesClient
    {
        event EventHandler<UploadProgressEventArgs> OnStorageUploadProgressChanged;

        event EventHandler<UploadCompletedEventArgs> OnStorageUploadCompleted;

        string GetApiBaseUrl();

        string GetSignInToken();

        bool PingServer();

        /// <summary>
        /// Both the page size and the start index are passed as strings, not integers, so callers
        /// must format the numbers themselves.
        /// </summary>
        List<CaptureSummary> ListCaptures(string numItemsToRetrieve, string startIndex);

        CaptureSummary GetCaptureDetail(string publishId);

        string PublishCapture(string desiredFileName, string fileToUpload);

        string AddStoredFileToCaptures(string fileId);

        bool DeleteCapture(string publishId);

        Task<ObsaDexFile> UploadFileToStorageAsync(string fileToExport, string desiredFileName);

        /// <summary>
        /// The upload overloads differ only in whether a delete-local-file flag and a cancellation
        /// token are supplied.
        /// </summary>
        Task<ObsaDexFile> UploadFileToStorageAsync(string fileToExport, string desiredFileName, bool deleteLocalFileOnComplete);

        Task<ObsaDexFile> UploadFileToStorageAsync(string fileToExport, string desiredFileName, bool deleteLocalFileOnComplete, CancellationToken cancellationToken);
    }
}
