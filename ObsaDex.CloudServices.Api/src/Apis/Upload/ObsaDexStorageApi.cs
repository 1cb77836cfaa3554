/*
 * Wraps a versioned storage REST service for creating upload records, sending file data in chunks,
 * completing uploads, reading and changing file metadata, copying and deleting files. Every
 * operation builds a RestRequest, then sends it either synchronously through the shared RestClient
 * or as a Task through a RestSharp extension. The response then goes through HandleErrorResponses
 * with the status codes that count as success, and most results are turned into objects by the
 * Newtonsoft-based Deserialize. The chunk, complete, metadata, owner and delete calls all address
 * one file by its id in the "files/{FileId}" path. Complete turns a 409 reply into a
 * MissingChunksException that lists the chunks still needed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.Models;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.CloudServices.Api.RestSharp;
using ObsaDex.CloudServices.Sdk.Common;

using ObsaDex.CloudServices.Sdk.Common.RestSharp;
using SystemWrapper.IO;

namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    internal class ObsaDexStorageApi : IObsaDexStorageApi
    {
        /// <summary>
        /// Appended to the authority of the configured base URL, so a base URL with scheme, host,
        /// port 8443 and path /api becomes scheme, host and port 8443 followed by /v5. Any path in
        /// the configured URL is dropped.
        /// </summary>
        private const string V5RelativePath = "/v5";  

        /// <summary>
        /// Header name used only by the copy methods, which receive the hint as a plain string. The
        /// create methods take both the header name and the value from their MultiplexingHint
        /// object instead.
        /// </summary>
        private const string _multiplexingHeaderName = "tscmultiplexinghint";
        /// <summary>
        /// Kept for the async calls that hand it to AuthenticateAndExecuteTaskAsync. Synchronous
        /// calls rely on the authenticator set on _restClient in the constructor.
        /// </summary>
        private readonly IOauth2AccessTokenProvider _accessTokenProvider;
        /// <summary>
        /// One client is built per instance and shared by every call. Its BaseUrl already ends in
        /// /v5, so each request Resource is relative to that.
        /// </summary>
        private readonly RestClient _restClient;

        public ObsaDexStorageApi(IOauth2AccessTokenProvider oauth2AccessTokenProvider, string storageApiBaseUrl)
        {
            // new Uri throws ArgumentNullException for null and UriFormatException for a string
            // that is not an absolute URI, so a bad configuration fails here, before any request.
            var storageApiUri = new Uri(storageApiBaseUrl);
            // GetLeftPart(UriPartial.Authority) keeps scheme, host and port only, which is why
            // V5RelativePath can be added with plain string concatenation.
            var storageBaseUrl = storageApiUri.GetLeftPart(UriPartial.Authority);
            _accessTokenProvider = oauth2AccessTokenProvider;
            var tsAuthenticator = new ObsaDexOAuthAuthenticator(oauth2AccessTokenProvider);

            _restClient = new RestClient(storageBaseUrl + V5RelativePath)
            {
                Authenticator = tsAuthenticator,   
            };
        }
        #region Create
        /// <summary>
        /// Synchronous create. Only 200 is accepted, and the body becomes a NewResult through
        /// Deserialize.
        /// </summary>
        public NewResult NewUpload(NewUploadDetails newUploadDetails)
        {
            var request = CreateNewUploadRequest(newUploadDetails);
            var response = _restClient.Execute(request);
            HandleErrorResponses(response, HttpStatusCode.OK);
            return Deserialize<NewResult>(response);
        }

        public Task<NewResult> NewUploadAsync(NewUploadDetails newUploadDetails)
        {
            var request = CreateNewUploadRequest(newUploadDetails);
            // The token provider is passed along with the request for the async path, while the
            // synchronous path uses the client's authenticator.
            var responseTask = _restClient.AuthenticateAndExecuteTaskAsync(request, _accessTokenProvider);
            return responseTask.ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponses(response, HttpStatusCode.OK);
                return Deserialize<NewResult>(response);
            });
        }

        /// <summary>
        /// Shared by NewUpload and NewUploadAsync, so both send the same path, body and header for
        /// the same details.
        /// </summary>
        private static RestRequest CreateNewUploadRequest(NewUploadDetails newUploadDetails)
        {
            // The argument check runs while the request is being built, so the async variant
            // throws it directly rather than inside the returned Task.
            if (newUploadDetails == null)
                throw new ArgumentNullException("newUploadDetails");
            const Method method = Method.POST;
            var resource = "files";
            var request = new RestRequest
                {
                    Resource = resource,
                    Method = method,
                    RequestFormat = DataFormat.Json,
                };

            // Both ParentId and SupportingFileType must be non-blank. For example, ParentId "a1"
            // with SupportingFileType "thumb" posts to "files/a1/thumb". If either one is blank or
            // null, the upload posts to plain "files".
            if (!string.IsNullOrWhiteSpace(newUploadDetails.ParentId) && !string.IsNullOrWhiteSpace(newUploadDetails.SupportingFileType))
            {
                request.Resource = "files/{fileId}/{type}";
                request.AddUrlSegment("fileId", newUploadDetails.ParentId);
                request.AddUrlSegment("type", newUploadDetails.SupportingFileType);
            }

            // The body carries only FileName and SharedStorageId. ParentId and the supporting type
            // reach the server through the URL segments above and nothing else.
            request.AddBody(new { newUploadDetails.FileName, SharedStorageId = newUploadDetails.SharedStorageId });
            // The header is added only when a hint object is present, and its name comes from the
            // hint rather than from _multiplexingHeaderName.
            if (newUploadDetails.MultiplexingHint != null)
                request.AddHeader(newUploadDetails.MultiplexingHint.GetName(), newUploadDetails.MultiplexingHint.GetValue());
            return request;
        }

        /// <summary>
        /// Creates a file whose content is named by a URL. FileUrl is sent under the JSON name
        /// Destination, together with ShouldGenerateAssessment, ContentType and FileName.
        /// </summary>
        public NewResult NewUploadFromUrl(NewUploadFromUrlDetails newUploadDetails)
        {
            const Method method = Method.POST;
            var resource = "files";
            
            var request = new RestRequest
            {
                Resource = resource,
                Method = method,
                RequestFormat = DataFormat.Json,
            };
            // The anonymous object fixes the JSON property names. Renaming Destination here would
            // change what the server receives.
            request.AddBody(new { Destination = newUploadDetails.FileUrl, newUploadDetails.ShouldGenerateAssessment, ContentType = newUploadDetails.ContentType, newUploadDetails.FileName });
            if (newUploadDetails.MultiplexingHint != null)
                request.AddHeader(newUploadDetails.MultiplexingHint.GetName(), newUploadDetails.MultiplexingHint.GetValue());

            var response = _restClient.Execute(request);
            HandleErrorResponses(response, HttpStatusCode.OK);
            return Deserialize<NewResult>(response);
        }

        /// <summary>
        /// Same request as NewUploadFromUrl, but sent through AuthenticateAndExecuteTaskAsync.
        /// Status checking and deserialising run in the continuation, so their exceptions surface
        /// through the returned Task.
        /// </summary>
        public Task<NewResult> NewUploadFromUrlAsync(NewUploadFromUrlDetails newUploadDetails)
        {
            const Method method = Method.POST;
            const string resource = "files";

            var request = new RestRequest
            {
                Resource = resource,
                Method = method,
                RequestFormat = DataFormat.Json,
            };
            request.AddBody(new { Destination = newUploadDetails.FileUrl, newUploadDetails.ShouldGenerateAssessment, ContentType = newUploadDetails.ContentType, newUploadDetails.FileName });
            if (newUploadDetails.MultiplexingHint != null)
                request.AddHeader(newUploadDetails.MultiplexingHint.GetName(), newUploadDetails.MultiplexingHint.GetValue());
            
            var responseTask = _restClient.AuthenticateAndExecuteTaskAsync(request, _accessTokenProvider);
            return responseTask.ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponses(response, HttpStatusCode.OK);
                return Deserialize<NewResult>(response);
            });
           
        }

        /// <summary>
        /// Creates a file from an existing destination and publish id, using the request built by
        /// GetNewUploadFromDestinationAndPublishRequest.
        /// </summary>
        public NewResult NewUploadFromDestinationAndPublishId(NewUploadFromDestinationAndPublishDetails newUploadDetails)
        {
            var request = GetNewUploadFromDestinationAndPublishRequest(newUploadDetails);
            var response = _restClient.Execute(request);
            HandleErrorResponses(response, HttpStatusCode.OK);
            return Deserialize<NewResult>(response);
        }

        public Task<NewResult> NewUploadFromDestinationAndPublishIdAsync(NewUploadFromDestinationAndPublishDetails newUploadDetails)
        {
            var request = GetNewUploadFromDestinationAndPublishRequest(newUploadDetails);
            var responseTask = _restClient.AuthenticateAndExecuteTaskAsync(request, _accessTokenProvider);
            return responseTask.ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponses(response, HttpStatusCode.OK);
                return Deserialize<NewResult>(response);
            });
        }

        /// <summary>
        /// AddJsonBody sets the JSON request format itself, so unlike the other builders the
        /// initializer does not set RequestFormat.
        /// </summary>
        private static RestRequest GetNewUploadFromDestinationAndPublishRequest(NewUploadFromDestinationAndPublishDetails newUploadDetails)
        {
            const Method method = Method.POST;
            const string resource = "files";

            var request = new RestRequest
            {
                Resource = resource,
                Method = method,
            };

            // Sends DestinationId, PublishId, ShouldGenerateAssessment and ContentType, with no
            // FileName, to the same "files" resource the other create calls use.
            request.AddJsonBody(new
            {
                newUploadDetails.DestinationId,
                newUploadDetails.PublishId,
                newUploadDetails.ShouldGenerateAssessment,
                newUploadDetails.ContentType
            });

            if (newUploadDetails.MultiplexingHint != null)
                request.AddHeader(newUploadDetails.MultiplexingHint.GetName(), newUploadDetails.MultiplexingHint.GetValue());

            return request;
        }

        #endregion

        #region Update
        /// <summary>
        ///     Update an existing file in the API service with a new owner(ObsaDex) ID, generating new supporting files or
        ///     analysis results as necessary.
        ///     For example, if the new owner has a different video assessment policy than the previous owner, then this method
        ///     will
        ///     generate new analysis data files (e.g. a face tracking file that was previously missing, or will remove a file if
        ///     it's no longer necessary).
        /// </summary>
        /// <param name="fileId">The unique file ID to update. Must not be null or whitespace.</param>
        /// <param name="newObsaDexId">
        ///     The OpenID ID string related to the owner of the file. Typically the ObsaDex ID, this
        ///     determines many aspects of the rights and visibility for the file. Must not be null or whitespace.
        /// </param>
        /// <returns>
        ///     Returns the same FileMeatadata types as the GetFileMetadata method.
        /// </returns>
        public FileMetadata ChangeFileOwner(string fileId, string newObsaDexId)
        {
            // Both ids are validated before any request is built, so a blank value throws
            // ArgumentException and nothing is sent.
            if (string.IsNullOrWhiteSpace(fileId)) throw new ArgumentException("FileId cannot be null or whitespace.", "fileId");
            if (string.IsNullOrWhiteSpace(newObsaDexId)) throw new ArgumentException("NewObsaDexId cannot be null or whitespace.", "newObsaDexId");

            var request = new RestRequest
            {
                Resource = "files/{FileId}",
                Method = Method.PUT,
                RequestFormat = DataFormat.Json,
            };

            // ReSharper disable PossibleNullReferenceException
            request.AddUrlSegment("FileId", fileId);
            // The file id travels twice, in the URL segment and again as FileId in the body, next
            // to the new owner sent as FileOwner.
            request.AddBody(new { FileId = fileId, FileOwner = newObsaDexId });
            // ReSharper restore PossibleNullReferenceException

            var response = _restClient.Execute(request);
            // Only 200 counts as success. The updated metadata is parsed from the same body shape
            // GetFileMetadata reads.
            HandleErrorResponses(response, HttpStatusCode.OK);

            return Deserialize<FileMetadata>(response);
        }

        /// <summary>
        ///     Update an existing file in the API service with a new owner(ObsaDex) ID, generating new supporting files or
        ///     analysis results as necessary.
        ///     For example, if the new owner has a different video assessment policy than the previous owner, then this method
        ///     will
        ///     generate new analysis data files (e.g. a face tracking file that was previously missing, or will remove a file if
        ///     it's no longer necessary).
        /// </summary>
        /// <param name="fileId">The unique file ID to update. Must not be null or whitespace.</param>
        /// <param name="newObsaDexId">
        ///     The OpenID ID string related to the owner of the file. Typically the ObsaDex ID, this
        ///     determines many aspects of the rights and visibility for the file. Must not be null or whitespace.
        /// </param>
        /// <returns>
        ///     Returns the same FileMeatadata types as the GetFileMetadata method.
        /// </returns>
        public Task<FileMetadata> ChangeFileOwnerAsync(string fileId, string newObsaDexId)
        {
            // These checks run before the Task is created, so invalid ids throw synchronously to
            // the caller.
            if (string.IsNullOrWhiteSpace(fileId)) throw new ArgumentException("FileId cannot be null or whitespace.", "fileId");
            if (string.IsNullOrWhiteSpace(newObsaDexId)) throw new ArgumentException("NewObsaDexId cannot be null or whitespace.", "newObsaDexId");

            var request = new RestRequest
            {
                Resource = "files/{FileId}",
                Method = Method.PUT,
                RequestFormat = DataFormat.Json,
            };

            // ReSharper disable PossibleNullReferenceException
            request.AddUrlSegment("FileId", fileId);
            request.AddBody(new { FileId = fileId, FileOwner = newObsaDexId });
            // ReSharper restore PossibleNullReferenceException

            var responseTask = _restClient.AuthenticateAndExecuteTaskAsync(request, _accessTokenProvider);

            // Errors from HandleErrorResponses or Deserialize are raised inside the continuation
            // and therefore reach the caller through the Task.
            return responseTask.ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponses(response, HttpStatusCode.OK);
                return Deserialize<FileMetadata>(response);
            });
        }

        #endregion

        #region Data
        /// <summary>
        /// Sends one chunk as a multipart PUT to the file's path. chunkIndex goes as a GetOrPost
        /// parameter and the bytes go in a part named "chunkData". Success is 204, and nothing is
        /// returned.
        /// </summary>
        public void UploadFileChunk(string id, long chunkIndex, IStreamWrap stream, int sizeInBytes)
        {
            // Only the id is checked here. sizeInBytes is used later inside the writer lambda.
            if (string.IsNullOrWhiteSpace(id)) throw new ArgumentException("FileId cannot be null or whitespace.", "id");
            const Method method = Method.PUT;
            const string resource = "files/{FileId}";

            var request = new RestRequest
            {
                Resource = resource,
                Method = method,
                RequestFormat = DataFormat.Json,
            };

            request.AddUrlSegment("FileId", id);
            // The index is sent as a separate parameter. The multiple-chunk methods instead carry
            // each index in the part's file name.
            request.AddParameter("chunkIndex", chunkIndex, ParameterType.GetOrPost);
            // The body is written lazily when RestSharp sends the request, so the stream must stay
            // open and positioned until Execute returns. Exactly sizeInBytes bytes are written,
            // read until the buffer is full; only a stream that ends first leaves zeros at the end.
            request.AddFile("chunkData", s =>
                                             {
                                                 // A negative sizeInBytes makes this allocation throw
                                                 // OverflowException while the request is being sent.
                                                 // A size of 0 writes an empty part.
                                                 var buffer = new byte[sizeInBytes];
                                                 ReadFully(stream, buffer);
                                                 s.Write(buffer, 0, sizeInBytes);
                                             }, "chunkData", sizeInBytes);
            var response = _restClient.Execute(request);
            HandleErrorResponses(response, HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Async form of UploadFileChunk. The stream is still read lazily, so it must stay usable
        /// until the returned Task finishes.
        /// </summary>
        public Task UploadFileChunkAsync(string id, long chunkIndex, IStreamWrap stream, int sizeInBytes)
        {
            if (string.IsNullOrWhiteSpace(id))
                throw new ArgumentException("FileId cannot be null or whitespace.", "id");

            const Method method = Method.PUT;
            const string resource = "files/{FileId}";
            var request = new RestRequest
            {
                Resource = resource,
                Method = method,
                RequestFormat = DataFormat.Json,
            };

            request.AddUrlSegment("FileId", id);
            request.AddParameter("chunkIndex", chunkIndex, ParameterType.GetOrPost);
            // Same writer as the synchronous version: sizeInBytes bytes, read with ReadFully,
            // padded with zeros if the stream ends early.
            request.AddFile("chunkData", s =>
            {
                var buffer = new byte[sizeInBytes];
                ReadFully(stream, buffer);
                s.Write(buffer, 0, sizeInBytes);
            }, "chunkData", sizeInBytes);
            var responseTask = _restClient.ExecuteTaskAsync(request);
            return responseTask.ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponses(response, HttpStatusCode.NoContent);
                // The value true is never read, because the method's return type is the plain
                // Task.
                return true;
            });
        }

        /// <summary>
        /// Sends several chunks in one multipart PUT, one part per dictionary entry. No chunkIndex
        /// parameter is sent, because each index is carried in its part's name.
        /// </summary>
        public void UploadFileChunkMultiple(string id, IDictionary<ChunkMetadata, IStreamWrap> chunks)
        {
            if (string.IsNullOrWhiteSpace(id))
                throw new ArgumentException("FileId cannot be null or whitespace.", "id");

            const Method method = Method.PUT;
            const string resource = "files/{FileId}";
            var request = new RestRequest
            {
                Resource = resource,
                Method = method,
                RequestFormat = DataFormat.Json,
            };
            request.AddUrlSegment("FileId", id);

            // An empty dictionary still sends a PUT with no file parts, and a 204 reply is then
            // treated as success.
            foreach (var chunk in chunks)
            {
                // Each writer lambda captures its own entry. The lambdas run only when Execute
                // sends the request, long after this loop has finished.
                var chunkCopy = chunk;
                // The index is embedded in the part name. For example, index 3 gives both the
                // parameter name and the file name "chunkData.3".
                var filename = string.Format("chunkData.{0}", chunkCopy.Key.Index);
                request.AddFile(filename, s =>
                {
                    // Each chunk writes exactly Key.SizeInBytes bytes from its own stream, padded
                    // with zeros only if that stream ends first.
                    var chunkSize = chunkCopy.Key.SizeInBytes;
                    var buffer = new byte[chunkSize];
                    ReadFully(chunkCopy.Value, buffer);
                    s.Write(buffer, 0, chunkSize);
                }, filename, chunkCopy.Key.SizeInBytes);
            }

            var response = _restClient.Execute(request);
            HandleErrorResponses(response, HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Async form of UploadFileChunkMultiple. The chunk streams are read when the request is
        /// sent, so they must stay open until the Task completes.
        /// </summary>
        public Task UploadFileChunkMultipleAsync(string id, IDictionary<ChunkMetadata, IStreamWrap> chunks)
        {
            if (string.IsNullOrWhiteSpace(id))
                throw new ArgumentException("FileId cannot be null or whitespace.", "id");

            const Method method = Method.PUT;
            const string resource = "files/{FileId}";
            var request = new RestRequest
            {
                Resource = resource,
                Method = method,
                RequestFormat = DataFormat.Json,
            };
            request.AddUrlSegment("FileId", id);

            foreach (var chunk in chunks)
            {
                var chunkCopy = chunk;
                var filename = string.Format("chunkData.{0}", chunkCopy.Key.Index);
                // Same per-chunk writer as the synchronous version, each sized by its own
                // Key.SizeInBytes.
                request.AddFile(filename, s =>
                {
                    var chunkSize = chunkCopy.Key.SizeInBytes;
                    var buffer = new byte[chunkSize];
                    ReadFully(chunkCopy.Value, buffer);
                    s.Write(buffer, 0, chunkSize);
                }, filename, chunkCopy.Key.SizeInBytes);
            }

            var responseTask = _restClient.ExecuteTaskAsync(request);
            return responseTask.ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponses(response, HttpStatusCode.NoContent);
                // The value true is never read, because the method's return type is the plain
                // Task.
                return true;
            });
        }

        /// <summary>
        /// Reads until the buffer is full or the stream ends, because Read may return fewer bytes
        /// than asked for.
        /// </summary>
        private static void ReadFully(IStreamWrap stream, byte[] buffer)
        {
            var read = 0;
            int readThisTime;
            // The loop stops on a full buffer or on a zero-length read. For a 10-byte buffer,
            // reads returning 4 and then 6 fill it in two passes. Reads returning 4 and then 0
            // stop at 4, which leaves bytes 4 to 9 as zeros.
            while (read < buffer.Length && (readThisTime = stream.Read(buffer, read, buffer.Length - read)) > 0)
            {
                read += readThisTime;
            }
        }
        #endregion

        #region Read

        /// <summary>
        /// Fetches a file's metadata with a GET on its path. Only 200 is accepted, and the body is
        /// parsed with the Newtonsoft-based Deserialize.
        /// </summary>
        public FileMetadata GetFileMetadata(string fileId)
        {
            if (string.IsNullOrWhiteSpace(fileId)) throw new ArgumentException("FileId cannot be null or whitespace.", "fileId");
            const Method method = Method.GET;
            const string resource = "files/{FileId}";
            
            var request = new RestRequest
            {
                Resource = resource,
                Method = method,
                RequestFormat = DataFormat.Json,
            };
            // ReSharper disable PossibleNullReferenceException
            request.AddUrlSegment("FileId", fileId);
            // ReSharper restore PossibleNullReferenceException

            var response = _restClient.Execute(request);
            HandleErrorResponses(response, HttpStatusCode.OK);
            return Deserialize<FileMetadata>(response);
        }

        public Task<FileMetadata> GetFileMetadataAsync(string fileId)
        {
            if (string.IsNullOrWhiteSpace(fileId))
                throw new ArgumentException("FileId cannot be null or whitespace.", "fileId");
            const Method method = Method.GET;
            const string resource = "files/{FileId}";
            var request = new RestRequest
                {
                    Resource = resource,
                    Method = method,
                    RequestFormat = DataFormat.Json,
                };

            // ReSharper disable PossibleNullReferenceException
            request.AddUrlSegment("FileId", fileId);
            // ReSharper restore PossibleNullReferenceException
            
            var responseTask = _restClient.AuthenticateAndExecuteTaskAsync<FileMetadata>(request, _accessTokenProvider);
            // This path uses the typed Execute overload and returns response.Data, which
            // RestSharp's own deserializer fills, not the Deserialize helper used by the
            // synchronous version.
            return responseTask.ContinueAndPropagateExceptions(response =>
                {
                    HandleErrorResponses(response, HttpStatusCode.OK);
                    return response.Data;
                });
        }

        #endregion

        #region Complete

        /// <summary>
        /// Asks the server to finish the upload by sending the full list of chunks it should hold.
        /// 201 means the upload is complete. 409 means some chunks are missing, and that is raised
        /// as a MissingChunksException.
        /// </summary>
        public void Complete(string id, List<ChunkMetadata> expectedChunks)
        {
            if (string.IsNullOrWhiteSpace(id)) throw new ArgumentException("FileId cannot be null or whitespace.", "id");
            const Method method = Method.POST;
            const string resource = "files/{FileId}/complete";

            var request = new RestRequest {Resource = resource, Method = method, RequestFormat = DataFormat.Json};

            // ReSharper disable PossibleNullReferenceException
            request.AddUrlSegment("FileId", id);
            // ReSharper restore PossibleNullReferenceException
            var chunkOffsetAndSize = expectedChunks.Select(c => new { Index = c.Index, SizeInBytes = c.SizeInBytes }).ToList();
            request.AddBody(new {Chunks = chunkOffsetAndSize});
            var response = _restClient.Execute(request);

            // Conflict must be passed as an expected status. Otherwise HandleErrorResponses would
            // throw a generic StorageApiException, and the list of missing chunks in the body
            // would be lost.
            HandleErrorResponses(response, HttpStatusCode.Conflict, HttpStatusCode.Created);
            if (response.StatusCode == HttpStatusCode.Conflict)
            {
                // The 409 body is parsed for its MissingChunks, so the caller can resend exactly
                // those chunks and call Complete again.
                var missingChunksResponse = Deserialize<MissingChunksResponse>(response);
                throw new MissingChunksException(missingChunksResponse.MissingChunks);
            }
        }

        /// <summary>
        /// Async form of Complete. The status check and the 409 conversion both run in the
        /// continuation, so MissingChunksException arrives through the returned Task.
        /// </summary>
        public Task CompleteAsync(string id, List<ChunkMetadata> expectedChunks)
        {
            if (string.IsNullOrWhiteSpace(id)) throw new ArgumentException("FileId cannot be null or whitespace.", "id");
            const Method method = Method.POST;
            const string resource = "files/{FileId}/complete";

            var request = new RestRequest
                {
                    Resource = resource,
                    Method = method,
                    RequestFormat = DataFormat.Json,
                };
            // ReSharper disable PossibleNullReferenceException
            request.AddUrlSegment("FileId", id);
            // ReSharper restore PossibleNullReferenceException
            var chunkOffsetAndSize = expectedChunks.Select(c => new { c.Index, c.SizeInBytes }).ToList();
            request.AddBody(new { Chunks = chunkOffsetAndSize });

            var responseTask = _restClient.ExecuteTaskAsync(request);

            return responseTask.ContinueAndPropagateExceptions(response =>
            {
                HandleErrorResponses(response, HttpStatusCode.Conflict, HttpStatusCode.Created);
                if (response.StatusCode == HttpStatusCode.Conflict)
                {
                    var missingChunksResponse = Deserialize<MissingChunksResponse>(response);
                    throw new MissingChunksException(missingChunksResponse.MissingChunks);
                }
                return true;
            });
        }

        #endregion

        #region Copy

        /// <summary>
        /// Creates a new file from an existing one by posting ExistingFileId and
        /// ShouldGenerateAssessment to "files". Only 200 is accepted, and the reply is parsed as
        /// NewResult.
        /// </summary>
        public NewResult CopyFile(CopyFileDetails copyFileDetails)
        {
            // A blank ExistingFileId throws before any request is built.
            if (string.IsNullOrWhiteSpace(copyFileDetails.ExistingFileId))
                throw new ArgumentException("ExistingFileId cannot be null or whitespace.");

            const Method method = Method.POST;
            const string resource = "files";

            var request = new RestRequest
                {
                    Resource = resource,
                    Method = method,
                    RequestFormat = DataFormat.Json,
                };

            request.AddBody(new {copyFileDetails.ExistingFileId, copyFileDetails.ShouldGenerateAssessment});
            // Unlike the create methods, the hint here is a string. It is sent under the fixed
            // _multiplexingHeaderName, and only when it is not blank.
            if (!string.IsNullOrWhiteSpace(copyFileDetails.MultiplexingHint))
                request.AddHeader(_multiplexingHeaderName, copyFileDetails.MultiplexingHint);
            var response = _restClient.Execute(request);
            HandleErrorResponses(response, HttpStatusCode.OK);
            return Deserialize<NewResult>(response);
        }

        public Task<NewResult> CopyFileAsync(CopyFileDetails copyFileDetails)
        {
            if (string.IsNullOrWhiteSpace(copyFileDetails.ExistingFileId))
                throw new ArgumentException("ExistingFileId cannot be null or whitespace.");

            const Method method = Method.POST;
            const string resource = "files";
            
            var request = new RestRequest
                {
                    Resource = resource,
                    Method = method,
                    RequestFormat = DataFormat.Json,
                };

            request.AddBody(new { copyFileDetails.ExistingFileId, copyFileDetails.ShouldGenerateAssessment });
            if (!string.IsNullOrWhiteSpace(copyFileDetails.MultiplexingHint))
                request.AddHeader(_multiplexingHeaderName, copyFileDetails.MultiplexingHint);
            // The typed overload is used, so the result comes from response.Data, which
            // RestSharp's deserializer fills, not from Deserialize.
            var responseTask = _restClient.AuthenticateAndExecuteTaskAsync<NewResult>(request, _accessTokenProvider);

            return responseTask.ContinueAndPropagateExceptions(response =>
                {
                    HandleErrorResponses(response, HttpStatusCode.OK);
                    return response.Data;
                });
        }

        #endregion

        #region Delete
        /// <summary>
        /// Deletes a file by id with a DELETE on its path. The only accepted status is 202, which
        /// this code treats as success.
        /// </summary>
        public void DeleteFile(string fileId)
        {
            if (string.IsNullOrWhiteSpace(fileId)) throw new ArgumentException("FileId cannot be null or whitespace.", "fileId");

            const Method method = Method.DELETE;
            const string resource = "files/{FileId}";

            var request = new RestRequest
            {
                Resource = resource,
                Method = method,
                RequestFormat = DataFormat.Json,
            };

            // ReSharper disable PossibleNullReferenceException
            request.AddUrlSegment("FileId", fileId);
            // ReSharper restore PossibleNullReferenceException
            var response = _restClient.Execute(request);

            HandleErrorResponses(response, HttpStatusCode.Accepted);
        }

        /// <summary>
        /// Async form of DeleteFile. Its status check runs in the continuation, so failures surface
        /// through the Task.
        /// </summary>
        public Task DeleteFileAsync(string fileId)
        {
            if (string.IsNullOrWhiteSpace(fileId))
                throw new ArgumentException("FileId cannot be null or whitespace.", "fileId");

            const Method method = Method.DELETE;
            const string resource = "files/{FileId}";

            var request = new RestRequest
                {
                    Resource = resource,
                    Method = method,
                    RequestFormat = DataFormat.Json,
                };

            // ReSharper disable PossibleNullReferenceException
            request.AddUrlSegment("FileId", fileId);
            // ReSharper restore PossibleNullReferenceException
            var responseTask = _restClient.AuthenticateAndExecuteTaskAsync(request, _accessTokenProvider);

            return responseTask.ContinueAndPropagateExceptions(response =>
                {
                    HandleErrorResponses(response, HttpStatusCode.Accepted);
                    return true;
                });
        }
        #endregion


        /// <summary>
        /// Turns a response status into an exception, or into nothing when the status is listed in
        /// expected. The specific cases are checked first, so 401, 422, 404, 403 and 400 always
        /// throw, even if a caller listed them.
        /// </summary>
        private static void HandleErrorResponses(IRestResponse response, params HttpStatusCode[] expected)
        {
            switch (response.StatusCode)
            {
                // A 401 becomes UnauthorizedException, carrying the text from
                // response.ToErrorString().
                case HttpStatusCode.Unauthorized:
                    throw new UnauthorizedException(response.ToErrorString());
                // HttpStatusCode has no named member for 422 here, so the number is cast. A 422
                // reply becomes a RequestFormatException.
                case (HttpStatusCode)422:
                    throw new RequestFormatException(response.ToErrorString());
                // A 404 is reported as InvalidCloudFileException, so a wrong or deleted file id is
                // told apart from other failures.
                case HttpStatusCode.NotFound:
                    throw new InvalidCloudFileException(response.ToErrorString());
                case HttpStatusCode.Forbidden:
                case HttpStatusCode.BadRequest:
                    throw new StorageApiException(response.ToErrorString());
                // Any other status passes only if it is in expected. For example, Complete accepts
                // 201 and 409, so a 500 throws StorageApiException. A response with no HTTP
                // status, which RestSharp reports as 0, throws the same way.
                default:
                    if (!expected.Contains(response.StatusCode))
                        throw new StorageApiException(response.ToErrorString());
                    break;
            }
        }

        /// <summary>
        /// Parses the raw response text with Newtonsoft.Json into T. Only a JsonException is
        /// wrapped, into a StorageApiException that includes the raw content, and any other
        /// exception passes through unchanged.
        /// </summary>
        private static T Deserialize<T>(IRestResponse response) where T : new()
        {
            // The using block disposes the StringReader whether parsing succeeds or throws.
            using (var stringReader = new StringReader(response.Content))
            {
                try
                {
                    var serializer = new JsonSerializer();
                    return serializer.Deserialize<T>(new JsonTextReader(stringReader));
                }
                catch (JsonException ex)
                {
                    // The whole response body is put into the message, so the unparseable reply
                    // can be seen in logs.
                    throw new StorageApiException(String.Format("Could not parse json response. Response received: {0}", response.Content), ex);
                }
            }
        }
    }
}
