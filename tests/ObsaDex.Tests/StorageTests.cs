/*
 * Tests StorageClient uploads and file operations against Cloud.Url, reading the stored bytes back
 * over plain HTTP to compare them with what was sent. Clients use 1000-byte chunks sent two per
 * request, so even small buffers span several chunks and several requests: 4500 bytes make five
 * chunks in three requests. Progress and completion events are used to check totals and to cancel
 * uploads partway. Cloud.State, the server's file table, is read directly to confirm deletions and
 * parent links.
 */
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.Apis.Upload;
using ObsaDex.CloudServices.Api.Clients.Upload;
using Xunit;

namespace ObsaDex.Tests
{
    public class StorageTests
    {
        /// <summary>
        /// A single HttpClient serves all the reads; the content URLs are fetched with no token
        /// attached.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// The token carries the tsc.storage.trusted scope, and the small chunk settings make
        /// almost every upload here multi-chunk.
        /// </summary>
        private static StorageClient Client() =>
            new StorageClient(Cloud.Ann("tsc.storage.trusted"), Cloud.Url) { ChunkSize = 1000, ChunksPerRequest = 2 };

        /// <summary>
        /// Byte i is i*7 truncated to a byte; for example, byte 40 is 280, which wraps to 24. The
        /// pattern repeats every 256 bytes, and 1000 is not a multiple of 256, so a chunk stored
        /// out of order changes the compared content.
        /// </summary>
        private static byte[] Bytes(int length) => Enumerable.Range(0, length).Select(i => (byte)(i * 7)).ToArray();

        public static string TempFile(byte[] content)
        {
            // A fresh GUID name per call keeps files from colliding; the files are left in the
            // temp folder.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bin");
            File.WriteAllBytes(path, content);
            return path;
        }

        public static byte[] Read(string url) => Http.GetByteArrayAsync(url).GetAwaiter().GetResult();

        [Fact]
        public async Task ChunkedUploadsCompleteWithTheFilesBytes()
        {
            var client = Client();
            var content = Bytes(4500);
            var progress = new List<UploadProgressEventArgs>();
            var completed = 0;
            // The lock guards the list in case progress is raised from another thread.
            client.UploadProgressChanged += (s, e) => { lock (progress) progress.Add(e); };
            client.UploadCompleted += (s, e) => completed++;

            var fromPath = client.Upload(TempFile(content));
            Assert.Equal(content, Read(client.GetContentUri(fromPath.Id).AbsoluteUri));
            Assert.Equal(content, Read(fromPath.ContentUrl));
            // The last progress event must report all 4500 bytes, both as uploaded and as total.
            Assert.Equal(content.Length, progress.Last().BytesUploaded);
            Assert.Equal(content.Length, progress.Last().TotalBytes);
            Assert.Equal(1, completed);

            var fromStream = client.Upload(new MemoryStream(content), "stream.bin");
            var fromPathAsync = await client.UploadAsync(TempFile(content));
            var fromStreamAsync = await client.UploadAsync(new MemoryStream(content), "stream.bin");
            foreach (var file in new[] { fromStream, fromPathAsync, fromStreamAsync })
            {
                Assert.Equal(content, Read((await client.GetContentUriAsync(file.Id)).AbsoluteUri));
            }
            // One completion is counted per upload: the first upload plus three more.
            Assert.Equal(4, completed);
        }

        [Fact]
        public async Task ACancelledUploadDeletesTheFileItCreated()
        {
            var client = Client();
            var name = Guid.NewGuid().ToString("N") + ".bin";
            using var cancellation = new CancellationTokenSource();
            // Cancels at the first progress report, so the upload stops after only part of its
            // chunks. The file it had begun must then be gone from the server.
            client.UploadProgressChanged += (s, e) => cancellation.Cancel();

            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => client.UploadAsync(new MemoryStream(Bytes(3000)), name, cancellation.Token));

            // The file is looked up by its random name, because a cancelled upload returns no id.
            Assert.DoesNotContain(Cloud.State.Files.Values, f => f.Name == name);

            // Cancelled once every batch is sent, while the last is still on its way.
            var late = Client();
            using var lateCancellation = new CancellationTokenSource();
            // 3000 bytes are three chunks in two requests, so this fires only on the second
            // request's report.
            late.UploadProgressChanged += (s, e) => { if (e.BytesUploaded == e.TotalBytes) lateCancellation.Cancel(); };
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => late.UploadAsync(new MemoryStream(Bytes(3000)), name, lateCancellation.Token));
            Assert.DoesNotContain(Cloud.State.Files.Values, f => f.Name == name);
        }

        [Fact]
        public async Task SupportingFilesBelongToTheirParent()
        {
            var client = Client();
            var parent = client.Upload(new MemoryStream(Bytes(1500)), "video.mp4");
            var poster = TempFile(Bytes(700));

            var supporting = new[]
            {
                client.UploadSupportingFile(poster, parent.Id, "poster"),
                client.UploadSupportingFile(new MemoryStream(Bytes(700)), "sprite.png", parent.Id, "sprite"),
                await client.UploadSupportingFileAsync(poster, parent.Id, "poster"),
                await client.UploadSupportingFileAsync(new MemoryStream(Bytes(700)), "xmp.xml", parent.Id, "xmp")
            };

            foreach (var file in supporting)
            {
                // The parent link is read from the server's own file table, not from the client's
                // reply.
                Assert.Equal(parent.Id, Cloud.State.Files[file.Id].ParentId);
                Assert.Equal(Bytes(700), Read(file.ContentUrl));
            }
        }

        [Fact]
        public async Task FilesAreCopiedMadeFromUrlsChangedAndDeleted()
        {
            var client = Client();
            var content = Bytes(2500);
            var original = client.Upload(new MemoryStream(content), "original.bin");
            Assert.True(client.IsFileComplete(original.Id));
            Assert.True(await client.IsFileCompleteAsync(original.Id));

            var copies = new[] { client.CopyFile(original.Id), await client.CopyFileAsync(original.Id) };
            // Each URL-based overload, with or without a content type and name, must produce a new
            // file holding identical bytes.
            var fromUrl = new[]
            {
                client.CreateFileFromUrl(original.ContentUrl),
                client.CreateFileFromUrl(original.ContentUrl, "application/octet-stream"),
                client.CreateFileFromUrl(original.ContentUrl, "named.bin", "application/octet-stream"),
                await client.CreateFileFromUrlAsync(original.ContentUrl),
                await client.CreateFileFromUrlAysnc(original.ContentUrl, "application/octet-stream"),
                await client.CreateFileFromUrlAsync(original.ContentUrl, "named.bin", "application/octet-stream")
            };
            foreach (var file in copies.Concat(fromUrl))
            {
                Assert.NotEqual(original.Id, file.Id);
                Assert.Equal(content, Read(client.GetContentUri(file.Id).AbsoluteUri));
            }

            // The returned file reports the new owner.
            Assert.Equal("u-bob", client.ChangeFileOwner(copies[0].Id, "u-bob").FileOwner);
            Assert.Equal("u-cat", (await client.ChangeFileOwnerAsync(copies[1].Id, "u-cat")).FileOwner);

            client.DeleteFile(copies[0].Id);
            await client.DeleteFileAsync(copies[1].Id);
            // Once a file is deleted, lookups on it throw InvalidCloudFileException.
            Assert.Throws<InvalidCloudFileException>(() => client.IsFileComplete(copies[0].Id));
            Assert.Throws<InvalidCloudFileException>(() => client.GetContentUri(copies[1].Id));
        }

        [Fact]
        public async Task StorageRulesAndRefusals()
        {
            var client = Client();

            Assert.Throws<InvalidCloudFileException>(() => client.IsFileComplete("no-such-file"));
            await Assert.ThrowsAsync<InvalidCloudFileException>(() => client.GetContentUriAsync("no-such-file"));
            Assert.Throws<UnauthorizedException>(() => new StorageClient(Cloud.InvalidToken(), Cloud.Url).Upload(new MemoryStream(Bytes(10)), "x.bin"));
            await Assert.ThrowsAsync<UnauthorizedException>(() => new StorageClient(Cloud.InvalidToken(), Cloud.Url).IsFileCompleteAsync("x"));

            // Relative and malformed URLs fail as ArgumentException. The async overload throws
            // before returning a task, as Record.Exception on the unawaited call shows.
            Assert.Throws<ArgumentException>(() => client.CreateFileFromUrl("content/relative.bin"));
            Assert.IsType<ArgumentException>(Record.Exception(() => (object)client.CreateFileFromUrlAsync("not a url", "x", "y")));
            // A whitespace publish id is rejected as an argument error.
            Assert.Throws<ArgumentException>(() => client.CreateFileFromDestinationAndPublishId("destination", " "));
            // A well-formed URL that points at content which does not exist comes back as
            // RequestFormatException.
            Assert.Throws<RequestFormatException>(() => client.CreateFileFromUrl(Cloud.Url + "/v5/content/no-such-file"));

            // The chunked upload refuses a stream that cannot seek.
            Assert.Throws<ArgumentException>(() => client.Upload(new UnseekableStream(), "x.bin"));
            // 0 and 17 both lie outside the accepted range for ChunksPerRequest.
            Assert.Throws<ArgumentException>(() => client.ChunksPerRequest = 0);
            Assert.Throws<ArgumentException>(() => client.ChunksPerRequest = 17);
            // ChunkSize is capped at StorageClient.MaxChunkSize.
            Assert.Throws<ArgumentOutOfRangeException>(() => client.ChunkSize = StorageClient.MaxChunkSize + 1);

            // With retries set to zero, this upload is expected to end in UploadFailedException.
            client.MaxUploadRetries = 0;
            Assert.Throws<UploadFailedException>(() => client.Upload(new MemoryStream(Bytes(10)), "x.bin"));
        }

        /// <summary>
        /// A readable stream that cannot seek.
        /// </summary>
        private class UnseekableStream : MemoryStream
        {
            public override bool CanSeek => false;
        }
    }
}
