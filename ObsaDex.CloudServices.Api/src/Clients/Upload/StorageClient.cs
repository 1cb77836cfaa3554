using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Apis.Upload;
using ObsaDex.CloudServices.Api.Models;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.Clients.Upload
{
    public class StorageClient : IStorageClient
    {
        /// <summary>
        /// 4194304 bytes is 4 MiB, the largest value ChunkSize may take.
        /// </summary>
        public static readonly int MaxChunkSize = 4194304; // 4 MB
        public static readonly int DefaultNumUploadThreads = 4;
        public static readonly int DefaultMaxUploadRetries = 3;
        public static readonly int MaxNumChunksPerRequest = 16;
        /// <summary>
        /// 4 threads times 16 chunks gives 64.
        /// </summary>
        public static readonly int DefaultMaxQueuedChunks = DefaultNumUploadThreads * MaxNumChunksPerRequest;

        /// <summary>
        /// Limits start at their defaults; a null base URL falls back to ApiUrls.StorageBaseUrl.
        /// </summary>
        public StorageClient(IOauth2AccessTokenProvider accessTokenProvider, string storageApiBaseUrl = null)
        {
            ChunkSize = MaxChunkSize;
            MaxQueuedChunks = DefaultMaxQueuedChunks;
            MaxConcurrentRequestsPerUpload = DefaultNumUploadThreads;
            MaxUploadRetries = DefaultMaxUploadRetries;

            if (accessTokenProvider == null)
            {
                throw new InvalidOperationException("AccessTokenProvider cannot be null");
            }

            _storageApiBaseUrl = storageApiBaseUrl ?? ApiUrls.StorageBaseUrl;
            _accessTokenProvider = accessTokenProvider;
            StorageApi = new ObsaDexStorageApi(_accessTokenProvider, _storageApiBaseUrl);
        }

        public int ChunkSize
        {
            get
            {
                return _chunkSize;
            }
            set
            {
                // Only the upper bound is checked; zero or negative values pass.
                if (value > MaxChunkSize)
                {
                    throw new ArgumentOutOfRangeException("value", $"The max chunk size allowed is {MaxChunkSize}");
                }
                _chunkSize = value;
            }
        }

        public int MaxQueuedChunks { get; set; }

        public int MaxConcurrentRequestsPerUpload { get; set; }

        /// <summary>
        ///     Gets or sets the maximum number of chunks to send per request
        /// </summary>
        public uint ChunksPerRequest
        {
            get
            {
                return _chunksPerRequest;
            }
            set
            {
                // Zero would leave a batch with no chunks; the range is 1 to
                // MaxNumChunksPerRequest.
                if (value == 0)
                {
                    throw new ArgumentException("Chunks per request cannot be 0.", nameof(value));
                }

                if (value > MaxNumChunksPerRequest)
                {
                    throw new ArgumentException($"Chunks per request cannot exceed {MaxNumChunksPerRequest}", nameof(value));
                }

                _chunksPerRequest = value;
            }
        }

        public int MaxUploadRetries { get; set; }

        public IMultiplexingHint MultiplexingHint { get; set; }

        /// <summary>
        ///     Set whether or not the storage api will also generate an assessment for the file. Will default to false. In
        ///     addition, this is on a per upload basis.
        /// </summary>
        public bool ShouldGenerateAssessment { get; set; }

        /// <summary>
        ///     This id will be returned as part of the file's metadata.
        /// </summary>
        public string SharedStorageId { get; set; }

        internal IObsaDexStorageApi StorageApi { get; set; }

        /// <summary>
        /// Change the owner of a file
        /// </summary>
        /// <param name="fileId">The file to change</param>
        /// <param name="newObsaDexId">The new owner</param>
        /// <returns>The updated FileMetadata</returns>
        public FileMetadata ChangeFileOwner(string fileId, string newObsaDexId)
        {
            if (string.IsNullOrWhiteSpace(fileId))
            {
                throw new ArgumentException("FileId cannot be null or whitespace.", nameof(fileId));
            }
            if (string.IsNullOrWhiteSpace(newObsaDexId))
            {
                throw new ArgumentException("NewObsaDexId cannot be null or whitespace.", nameof(newObsaDexId));
            }

            var result = StorageApi.ChangeFileOwner(fileId, newObsaDexId);
            return result;
        }

        /// <summary>
        /// Change the owner of a file
        /// </summary>
        /// <param name="fileId">The file to change</param>
        /// <param name="newObsaDexId">The new owner</param>
        /// <returns>The updated FileMetadata</returns>
        public Task<FileMetadata> ChangeFileOwnerAsync(string fileId, string newObsaDexId)
        {
            // Runs the blocking call on a pool thread; validation errors surface through the task,
            // not at the call.
            return Task.Factory.StartNew(() => ChangeFileOwner(fileId, newObsaDexId));
        }



        #region Events
        public event EventHandler<UploadProgressEventArgs> UploadProgressChanged;

        protected virtual void OnUploadProgressChanged(UploadProgressEventArgs e)
        {
            // Copies the delegate first so a handler removed on another thread between the null
            // check and the call cannot cause a NullReferenceException.
            EventHandler<UploadProgressEventArgs> handler = UploadProgressChanged;
            if (handler != null) handler(this, e);
        }

        public event EventHandler<UploadCompletedEventArgs> UploadCompleted;
        #endregion // Events

        protected virtual void OnUploadComplete(UploadCompletedEventArgs e)
        {
            EventHandler<UploadCompletedEventArgs> handler = UploadCompleted;
            if (handler != null) handler(this, e);
        }

        // The number of chunks to include in a single request.
        private uint _chunksPerRequest = 1;
        private int _chunkSize;
        private readonly string _storageApiBaseUrl;
        private readonly IOauth2AccessTokenProvider _accessTokenProvider;

        #region Upload

        public ObsaDexFile Upload(string filePath)
        {
            return Upload(filePath, CancellationToken.None);
        }

        public ObsaDexFile UploadSupportingFile(string filePath, string parentFileId, string supportingFileType)
        {
            return UploadSupportingFile(filePath, parentFileId, supportingFileType, CancellationToken.None);
        }

        public ObsaDexFile Upload(Stream stream, string fileName)
        {
            return Upload(stream, fileName, CancellationToken.None);
        }

        public ObsaDexFile UploadSupportingFile(Stream stream, string fileName, string parentFileId, string supportingFileType)
        {
            return UploadSupportingFile(stream, fileName, parentFileId, supportingFileType, CancellationToken.None);
        }

        public Task<ObsaDexFile> UploadAsync(string filePath)
        {
            return UploadAsync(filePath, CancellationToken.None);
        }

        public Task<ObsaDexFile> UploadSupportingFileAsync(string filePath, string parentFileId, string supportingFileType)
        {
            return Task.Factory.StartNew(() => UploadSupportingFile(filePath, parentFileId, supportingFileType));
        }

        public Task<ObsaDexFile> UploadAsync(string filePath, CancellationToken token)
        {
            return Task.Factory.StartNew(() => Upload(filePath, token), token);
        }

        public Task<ObsaDexFile> UploadSupportingFileAsync(string filePath, string parentFileId, string supportingFileType, CancellationToken token)
        {
            return Task.Factory.StartNew(() => UploadSupportingFile(filePath, parentFileId, supportingFileType, token), token);
        }

        public Task<ObsaDexFile> UploadAsync(Stream stream, string fileName)
        {
            return UploadAsync(stream, fileName, CancellationToken.None);
        }

        public Task<ObsaDexFile> UploadSupportingFileAsync(Stream stream, string fileName, string parentFileId, string supportingFileType)
        {
            return UploadSupportingFileAsync(stream, fileName, parentFileId, supportingFileType, CancellationToken.None);
        }

        public Task<ObsaDexFile> UploadAsync(Stream stream, string fileName, CancellationToken token)
        {
            return Task.Factory.StartNew(() => Upload(stream, fileName, token), token);
        }

        public Task<ObsaDexFile> UploadSupportingFileAsync(Stream stream, string fileName, string parentFileId, string supportingFileType, CancellationToken token)
        {
            return Task.Factory.StartNew(() => UploadSupportingFile(stream, fileName, parentFileId, supportingFileType, token), token);
        }
        #endregion

        /// <summary>
        /// The file is held open until the whole upload, including retries, has finished, because
        /// chunks are re-read from it by offset.
        /// </summary>
        private ObsaDexFile Upload(string filePath, CancellationToken token)
        {
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException($"Could not find file {filePath} to upload");
            }

            using (var fs = File.OpenRead(filePath))
            {
                var fileInfo = new FileInfo(filePath);
                return Upload(fs, fileInfo.Name, token);
            }
        }

        private ObsaDexFile UploadSupportingFile(string filePath, string parentFileId, string supportingFileType, CancellationToken token)
        {
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException($"Could not find file {filePath} to upload");
            }

            using (var fs = File.OpenRead(filePath))
            {
                var fileInfo = new FileInfo(filePath);
                return UploadSupportingFile(fs, fileInfo.Name, parentFileId, supportingFileType, token);
            }
        }

        private ObsaDexFile Upload(Stream stream, string fileName, CancellationToken token)
        {
            // Upload settings are copied from the client properties when the upload starts;
            // changing them later does not affect uploads already running.
            var uploadDetails = new NewUploadDetails(fileName)
            {
                MultiplexingHint = MultiplexingHint,
                SharedStorageId = SharedStorageId,
                ShouldGenerateAssessment = ShouldGenerateAssessment
            };

            return Upload(stream, fileName, token, uploadDetails);
        }

        private ObsaDexFile UploadSupportingFile(Stream stream, string fileName, string parentFileId, string supportingFileType, CancellationToken token)
        {
            var uploadDetails = new NewUploadDetails(fileName, parentFileId, supportingFileType)
            {
                MultiplexingHint = MultiplexingHint,
                SharedStorageId = SharedStorageId,
                ShouldGenerateAssessment = ShouldGenerateAssessment
            };

            return Upload(stream, fileName, token, uploadDetails);
        }

        /// <summary>
        /// Uploads the stream in chunks, then asks the service to complete the file; chunks the
        /// service reports missing are re-sent, up to MaxUploadRetries rounds in all. The stream
        /// must be readable and seekable because each chunk is read by seeking to its own offset.
        /// </summary>
        private ObsaDexFile Upload(Stream stream, string fileName, CancellationToken token, NewUploadDetails uploadDetails)
        {
            if (!stream.CanRead || !stream.CanSeek)
            {
                throw new ArgumentException("Unsupported stream type given.");
            }
            // The file exists on the service from this point, before any bytes have been sent.
            var newUploadResponse = StorageApi.NewUpload(uploadDetails);
            var fileId = newUploadResponse.FileId;
            var totalBytes = stream.Length;
            OnUploadProgressChanged(new UploadProgressEventArgs(fileName, totalBytes, 0));
            var chunkCalculator = new ExpectedChunkCalculator(ChunkSize);
            // Every completion call sends the full expected list, not just the re-sent chunks, so
            // the service checks the whole file each round.
            var expectedChunks = chunkCalculator.Calculate(totalBytes);
            // Starts as the full list; after a MissingChunksException it holds only the chunks
            // reported missing.
            List<ChunkMetadata> chunksToUpload = expectedChunks;

            try
            {
                // With MaxUploadRetries at zero or below the loop never runs, nothing is sent and
                // UploadFailedException is thrown at once.
                for (var i = 0; i < MaxUploadRetries; i++)
                {
                    UploadChunks(fileId, stream, chunksToUpload, fileName, totalBytes, token);
                    try
                    {
                        // Progress events have already reached totalBytes by this point;
                        // completion is only raised after the service accepts the full chunk list.
                        StorageApi.Complete(fileId, expectedChunks);
                        OnUploadComplete(new UploadCompletedEventArgs(fileName));
                        var contentUri = GetContentUri(fileId);
                        return new ObsaDexFile { Id = fileId, ContentUrl = contentUri.AbsoluteUri };
                    }
                    catch (MissingChunksException exception)
                    {
                        // Only MissingChunksException leads to another round; any other failure
                        // from Complete leaves the method and the created file is not deleted
                        // here.
                        chunksToUpload = exception.MissingChunks;
                    }
                }

                throw new UploadFailedException($"Upload failed exceeded max retry count: {MaxUploadRetries}");
            }
            catch (OperationCanceledException)
            {
                StorageApi.DeleteFile(fileId);
                throw;
            }
        }

        /// <summary>
        ///     Gets the url to download the uploaded file's content
        /// </summary>
        /// <param name="fileId">the file id of the uploaded content</param>
        /// <returns>url where the content can be downloaded from</returns>
        public Uri GetContentUri(string fileId)
        {
            if (string.IsNullOrWhiteSpace(fileId))
            {
                throw new ArgumentException("FileId cannot be null or whitespace.", nameof(fileId));
            }

            var metadata = StorageApi.GetFileMetadata(fileId);
            return metadata.ContentUri;
        }

        /// <summary>
        ///     Gets the uri to download the file's content
        /// </summary>
        /// <param name="fileId">the file id of the uploaded content</param>
        /// <returns>uri where the content can be downloaded from</returns>
        public Task<Uri> GetContentUriAsync(string fileId)
        {
            // Unlike the synchronous version, empty or whitespace ids are passed through to the
            // service.
            if (fileId == null)
            {
                throw new ArgumentNullException(nameof(fileId), "FileId cannot be null.");
            }

            return StorageApi.GetFileMetadataAsync(fileId).ContinueAndPropagateExceptions(result => result.ContentUri);
        }

        /// <summary>
        ///     Creates a new ObsaDex file from an existing file located at the provided url.
        /// </summary>
        /// <param name="fileUrl">
        ///     The url of the source file. Relative urls are not supported by this method. If the url is inavlid,
        ///     an ArgumentException is thrown.
        /// </param>
        /// <returns>New file  information (including new file id) on success</returns>
        /// <exception cref="ArgumentException">If fileUrl is not a valid url</exception>
        public ObsaDexFile CreateFileFromUrl(string fileUrl)
        {
            return CreateFileFromUrl(fileUrl, string.Empty, string.Empty);
        }

        /// <summary>
        ///     Creates a new ObsaDex file from an existing file located at the provided url.
        /// </summary>
        /// <param name="fileUrl">
        ///     The url of the source file. Relative urls are not supported by this method. If the url is inavlid,
        ///     an ArgumentException is thrown.
        /// </param>
        /// <returns>New file  information (including new file id) on success</returns>
        /// <exception cref="ArgumentException">If fileUrl is not a valid url</exception>
        public Task<ObsaDexFile> CreateFileFromUrlAsync(string fileUrl)
        {
            return CreateFileFromUrlAsync(fileUrl, string.Empty, string.Empty);
        }

        /// <summary>
        ///     Creates a new ObsaDex file from an existing file located at the provided url.
        /// </summary>
        /// <param name="fileUrl">
        ///     The url of the source file. Relative urls are not supported by this method. If the url is inavlid,
        ///     an ArgumentException is thrown.
        /// </param>
        /// <returns>New file  information (including new file id) on success</returns>
        /// <exception cref="ArgumentException">If fileUrl is not a valid url</exception>
        public ObsaDexFile CreateFileFromUrl(string fileUrl, string contentType)
        {
            return CreateFileFromUrl(fileUrl, string.Empty, contentType);
        }

        /// <summary>
        ///     Creates a new ObsaDex file from an existing file located at the provided url.
        /// </summary>
        /// <param name="fileUrl">
        ///     The url of the source file. Relative urls are not supported by this method. If the url is inavlid,
        ///     an ArgumentException is thrown.
        /// </param>
        /// <returns>New file  information (including new file id) on success</returns>
        /// <exception cref="ArgumentException">If fileUrl is not a valid url</exception>
        public Task<ObsaDexFile> CreateFileFromUrlAysnc(string fileUrl, string contentType)
        {
            return CreateFileFromUrlAsync(fileUrl, string.Empty, contentType);
        }

        /// <summary>
        ///     Creates a new ObsaDex file from an existing file located at the provided url.
        /// </summary>
        /// <param name="fileUrl">
        ///     The url of the source file. Relative urls are not supported by this method. If the url is inavlid,
        ///     an ArgumentException is thrown.
        /// </param>
        /// <param name="fileName">The name of the file from the new file is being copied</param>
        /// <param name="contentType">The mime type of the content to be saved</param>
        /// <returns>New file  information (including new file id) on success</returns>
        /// <exception cref="ArgumentException">If fileUrl is not a valid url</exception>
        public ObsaDexFile CreateFileFromUrl(string fileUrl, string fileName, string contentType)
        {
            // Only absolute URLs are accepted; the parsed Uri is not used further, and the
            // original string is sent.
            if (!Uri.TryCreate(fileUrl, UriKind.Absolute, out var destinationUri))
            {
                throw new ArgumentException("fileUrl must be a valid URI.", nameof(fileUrl));
            }

            var result = StorageApi.NewUploadFromUrl(new NewUploadFromUrlDetails
                                                     {
                                                         FileUrl = fileUrl, MultiplexingHint = MultiplexingHint,
                                                         ShouldGenerateAssessment = ShouldGenerateAssessment,
                                                         ContentType = contentType, FileName = fileName
                                                     });

            return new ObsaDexFile { Id = result.FileId, ContentUrl = result.FileUri };
        }

        /// <summary>
        ///     Creates a new ObsaDex file from an existing file located at the provided url.
        /// </summary>
        /// <param name="fileUrl">
        ///     The url of the source file. Relative urls are not supported by this method. If the url is inavlid,
        ///     an ArgumentException is thrown.
        /// </param>
        /// <param name="fileName">The name of the file from the new file is being copied</param>
        /// <param name="contentType">The mime type of the content to be saved</param>
        /// <returns>New file  information (including new file id) on success</returns>
        /// <exception cref="ArgumentException">If fileUrl is not a valid url</exception>
        public Task<ObsaDexFile> CreateFileFromUrlAsync(string fileUrl, string fileName, string contentType)
        {
            if (!Uri.TryCreate(fileUrl, UriKind.Absolute, out var destinationUri))
            {
                throw new ArgumentException("fileUrl must be a valid URI.", nameof(fileUrl));
            }

            var newUploadResult = StorageApi.NewUploadFromUrlAsync(new NewUploadFromUrlDetails
                                                                   {
                                                                       FileUrl = fileUrl,
                                                                       MultiplexingHint = MultiplexingHint,
                                                                       ShouldGenerateAssessment =
                                                                           ShouldGenerateAssessment,
                                                                       ContentType = contentType,
                                                                       FileName = fileName,
                                                                   });

            return newUploadResult.ContinueAndPropagateExceptions(file => new ObsaDexFile
                                                                          {
                                                                              Id = file.FileId,
                                                                              ContentUrl = file.FileUri
                                                                          });
        }

        /// <summary>
        ///     Creates a FileSet from an existing destination and publish
        /// </summary>
        /// <param name="destinationId">A cloud destination</param>
        /// <param name="publishId">Id of a publish resource (usually generated by the publish api)</param>
        /// <returns>New file  information (including new file id) on success</returns>
        public ObsaDexFile CreateFileFromDestinationAndPublishId(string destinationId, string publishId)
        {
            if (string.IsNullOrWhiteSpace(destinationId))
            {
                throw new ArgumentException("DestinationId cannot be null or empty.", nameof(destinationId));
            }
            if (string.IsNullOrWhiteSpace(publishId))
            {
                throw new ArgumentException("PublishId cannot be null or empty.", nameof(publishId));
            }

            var result = StorageApi.NewUploadFromDestinationAndPublishId(new NewUploadFromDestinationAndPublishDetails
                                                                         {
                                                                             DestinationId = destinationId,
                                                                             PublishId = publishId,
                                                                             MultiplexingHint = MultiplexingHint,
                                                                             ShouldGenerateAssessment =
                                                                                 ShouldGenerateAssessment
                                                                         });

            return new ObsaDexFile { Id = result.FileId, ContentUrl = result.FileUri };
        }

        /// <summary>
        ///     Creates a FileSet from an existing destination and publish
        /// </summary>
        /// <param name="destinationId">A cloud destination</param>
        /// <param name="publishId">Id of a publish resource (usually generated by the publish api)</param>
        /// <returns>New file  information (including new file id) on success</returns>
        public Task<ObsaDexFile> CreateFileFromDestinationAndPublishIdAsync(string destinationId,
                                                                              string publishId)
        {
            if (string.IsNullOrWhiteSpace(destinationId))
            {
                throw new ArgumentException("DestinationId cannot be null or empty.", nameof(destinationId));
            }
            if (string.IsNullOrWhiteSpace(publishId))
            {
                throw new ArgumentException("PublishId cannot be null or empty.", nameof(publishId));
            }

            var result = StorageApi.NewUploadFromDestinationAndPublishIdAsync(new NewUploadFromDestinationAndPublishDetails
                                                                              {
                                                                                  DestinationId = destinationId,
                                                                                  PublishId = publishId,
                                                                                  MultiplexingHint =
                                                                                      MultiplexingHint,
                                                                                  ShouldGenerateAssessment =
                                                                                      ShouldGenerateAssessment
                                                                              });

            return result.ContinueAndPropagateExceptions(file => new ObsaDexFile
                                                                 {
                                                                     Id = file.FileId,
                                                                     ContentUrl = file.FileUri
                                                                 });
        }

        /// <summary>
        ///     Checks whether or not the file contents are completely uploaded.
        /// </summary>
        /// <param name="fileId">The id of the file to check.</param>
        /// <returns>True if the contents are complete.  False if they are not.</returns>
        public bool IsFileComplete(string fileId)
        {
            if (string.IsNullOrWhiteSpace(fileId))
            {
                throw new ArgumentException("FileId cannot be null or whitespace.", nameof(fileId));
            }

            var result = StorageApi.GetFileMetadata(fileId);

            return result.IsComplete;
        }

        /// <summary>
        ///     Checks whether or not the file contents are completely uploaded.
        /// </summary>
        /// <param name="fileId">The id of the file to check.</param>
        /// <returns>True if the contents are complete.  False if they are not.</returns>
        public Task<bool> IsFileCompleteAsync(string fileId)
        {
            if (string.IsNullOrWhiteSpace(fileId))
            {
                throw new ArgumentException("FileId cannot be null or whitespace.", nameof(fileId));
            }

            return StorageApi.GetFileMetadataAsync(fileId).ContinueAndPropagateExceptions(result => result.IsComplete);
        }

        /// <summary>
        ///     Creates a new ObsaDex file from an existing file.
        /// </summary>
        /// <param name="existingFileId">The id of the ObsaDex file to create a new one from</param>
        /// <returns>New file information (including new file id) on success</returns>
        /// <exception cref="ArgumentException">If existingFileId is null or whitespace</exception>
        public ObsaDexFile CopyFile(string existingFileId)
        {
            if (string.IsNullOrWhiteSpace(existingFileId))
            {
                throw new ArgumentException("existingFileId cannot be null or whitespace.", nameof(existingFileId));
            }

            var result = StorageApi.CopyFile(new CopyFileDetails
                                             {
                                                 ExistingFileId = existingFileId,
                                                 ShouldGenerateAssessment = ShouldGenerateAssessment
                                             });

            return new ObsaDexFile { ContentUrl = result.FileUri, Id = result.FileId };
        }

        /// <summary>
        ///     Creates a new ObsaDex file from an existing file.
        /// </summary>
        /// <param name="existingFileId">The id of the ObsaDex file to create a new one from</param>
        /// <returns>New file information (including new file id) on success</returns>
        public Task<ObsaDexFile> CopyFileAsync(string existingFileId)
        {
            var copyTask = StorageApi.CopyFileAsync(new CopyFileDetails
                                                    {
                                                        ExistingFileId = existingFileId,
                                                        ShouldGenerateAssessment = ShouldGenerateAssessment
                                                    });

            return copyTask.ContinueAndPropagateExceptions(result => new ObsaDexFile
                                                                     {
                                                                         ContentUrl = result.FileUri, Id = result.FileId
                                                                     });
        }

        /// <summary>
        ///     Deletes the given ObsaDex file on the backing storage.
        /// </summary>
        /// <param name="fileId">The id of the ObsaDex file to delete.</param>
        public void DeleteFile(string fileId)
        {
            if (string.IsNullOrWhiteSpace(fileId))
            {
                throw new ArgumentException("FileId cannot be null or whitespace.", nameof(fileId));
            }

            StorageApi.DeleteFile(fileId);
        }

        /// <summary>
        ///     Deletes the given ObsaDex file on the backing storage.
        /// </summary>
        /// <param name="fileId">The id of the ObsaDex file to delete.</param>
        public Task DeleteFileAsync(string fileId)
        {
            if (string.IsNullOrWhiteSpace(fileId))
            {
                throw new ArgumentException("FileId cannot be null or whitespace.", nameof(fileId));
            }
            return StorageApi.DeleteFileAsync(fileId);
        }

        /// <summary>
        /// Sends chunks in batches of ChunksPerRequest, with at most MaxConcurrentRequestsPerUpload
        /// batches in flight. Returns only after every started batch has finished.
        /// </summary>
        private void UploadChunks(string fileId, Stream stream, IEnumerable<ChunkMetadata> chunks,
                                  string filename, long totalBytes, CancellationToken token)
        {
            var batcher = new ChunkBatcher(ChunksPerRequest);
            // Select is lazy, so each chunk is read from the stream only when its batch is
            // enumerated. Reads happen one after another on this thread, which keeps the shared
            // stream position consistent.
            var chunkBatches = batcher.PartitionChunksIntoBatches(chunks.Select(chunkMetaData => ReadChunkFromStream(fileId, stream, chunkMetaData)));

            using (var throttlingSemaphore = new SemaphoreSlim(MaxConcurrentRequestsPerUpload))
            {
                var outstandingUploadTasks = new List<Task>();
                var bytesUploaded = 0L;
                foreach (var chunkBatch in chunkBatches)
                {
                    token.ThrowIfCancellationRequested();
                    // Blocks until a request slot is free; the continuation below returns the slot
                    // when the batch finishes, whether it succeeded or failed.
                    throttlingSemaphore.Wait(token);

                    // Copies the loop variable so each task captures its own batch.
                    var localBatch = chunkBatch;
                    outstandingUploadTasks.Add(Task.Factory.StartNew(() => localBatch.UploadTo(StorageApi), token)
                                                   .ContinueWith(antecedent => { throttlingSemaphore.Release(); antecedent.GetAwaiter().GetResult(); }, token));

                    // Progress counts bytes handed to a task, not bytes confirmed by the service,
                    // so it can run ahead of the real upload. On a retry round it counts from zero
                    // again.
                    bytesUploaded += chunkBatch.Size;
                    OnUploadProgressChanged(new UploadProgressEventArgs(filename, totalBytes, bytesUploaded));
                }

                // Any failed batch surfaces here as an AggregateException, ending the upload
                // attempt; a cancellation surfaces as OperationCanceledException.
                try
                {
                    Task.WaitAll(outstandingUploadTasks.ToArray());
                }
                catch (AggregateException) when (token.IsCancellationRequested)
                {
                    throw new OperationCanceledException(token);
                }
            }
        }

        private ChunkData ReadChunkFromStream(string fileId, Stream stream, ChunkMetadata chunkMetadata)
        {
            // Offset is Index times ChunkSize; for example, with 4194304-byte chunks, index 2
            // starts at byte 8388608. Index and ChunkSize must match the calculator that produced
            // the metadata.
            stream.Seek(chunkMetadata.Index * ChunkSize, SeekOrigin.Begin);
            var bytes = ReadBytes(stream, chunkMetadata.SizeInBytes);
            return new ChunkData(fileId, chunkMetadata.Index, bytes);
        }

        /// <summary>
        /// Loops because Stream.Read may return fewer bytes than asked for. Running out early
        /// throws instead of returning a short chunk.
        /// </summary>
        private static byte[] ReadBytes(Stream stream, int bytes)
        {
            var allBytes = new byte[bytes];
            var bytesReadSofar = 0;
            while (bytesReadSofar < bytes)
            {
                var readThisTime = stream.Read(allBytes, bytesReadSofar, bytes - bytesReadSofar);
                if (readThisTime == 0)
                {
                    throw new ArgumentException($"Expected stream to contain {bytes} more bytes, but hit end of stream after {bytesReadSofar} bytes");
                }
                bytesReadSofar += readThisTime;
            }
            return allBytes;
        }
    }
}
