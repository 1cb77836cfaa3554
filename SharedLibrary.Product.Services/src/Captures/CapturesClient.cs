/*
 * Lists, reads, publishes and deletes the signed-in user's captures by delegating to a CapturesApi
 * built with the base class's token provider and API config. Publishing takes two steps in order.
 * First the local file is uploaded to storage through CloudClientBase, then the stored file's id
 * is sent in a publish request.
 */
using System.Collections.Generic;
using System.Globalization;
using ObsaDex.CloudServices.Api.Apis.Library;
using ObsaDex.CloudServices.Api.Apis.Library.Model;
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.Services.Configuration;

namespace SharedLibrary.Product.Services.Captures
{
    /// <summary>
    /// The signed-in user's captures, through the captures API of the configured server.
    /// </summary>
    public class CapturesClient : CloudClientBase, ICapturesClient
    {
        /// <summary>
        /// Made in the constructor with the base class's token provider and a config for the API
        /// base URL.
        /// </summary>
        private readonly CapturesApi _capturesApi;

        public CapturesClient(IServerConfiguration serverConfiguration)
            : base(serverConfiguration)
        {
            _capturesApi = new CapturesApi(_accessTokenProvider, ApiConfig);
        }

        /// <summary>
        /// An empty argument leaves that page option to the server.
        /// </summary>
        public List<CaptureSummary> ListCaptures(string numItemsToRetrieve, string startIndex)
        {
            // Starts from the API's default paging; each non-blank argument overrides one option.
            var pagination = CapturesApiPaginationOption.Default();
            if (!string.IsNullOrWhiteSpace(numItemsToRetrieve))
            {
                // Invariant-culture parse: "10" gives Take = 10. A non-number throws
                // FormatException instead of falling back to the default.
                pagination.Take = int.Parse(numItemsToRetrieve, CultureInfo.InvariantCulture);
            }
            if (!string.IsNullOrWhiteSpace(startIndex))
            {
                pagination.StartIndex = int.Parse(startIndex, CultureInfo.InvariantCulture);
            }
            // Only the Publishes list of the listing is returned.
            return _capturesApi.ListCaptures(pagination).Publishes;
        }

        public CaptureSummary GetCaptureDetail(string publishId)
        {
            return _capturesApi.GetCaptureDetail(publishId);
        }

        /// <summary>
        /// Uploads the file under the desired name and publishes it; returns the capture's publish id.
        /// </summary>
        public string PublishCapture(string desiredFileName, string fileToUpload)
        {
            // Blocks until the upload ends. GetAwaiter().GetResult() rethrows an upload failure as
            // its own exception rather than an AggregateException, and then nothing is published.
            // The local file is kept, since this overload does not ask for deletion.
            var file = UploadFileToStorageAsync(fileToUpload, desiredFileName).GetAwaiter().GetResult();
            return AddStoredFileToCaptures(file.Id);
        }

        public string AddStoredFileToCaptures(string fileId)
        {
            var request = new CapturePublishRequest
                              {
                                  PublishRequests = new List<CapturePublishFileRequest> { new CapturePublishFileRequest { ObsaDexFileId = fileId } }
                              };
            // The request holds one file, and Jobs[0] is taken as that file's job.
            return _capturesApi.PublishCaptures(request).Jobs[0].PublishId;
        }

        public bool DeleteCapture(string publishId)
        {
            return _capturesApi.DeleteCapture(publishId);
        }
    }
}
