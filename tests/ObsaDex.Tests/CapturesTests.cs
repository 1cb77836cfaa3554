/*
 * Tests captures in two ways. The first is CapturesApi, built from a token provider and an
 * ApiConfig. The second is CapturesClient, built from a ServerConfiguration that signs in with a
 * username and password. A capture is a publish of a file already in storage: publishing returns
 * jobs that carry publish ids, and those ids are then used for detail and delete. Configuration is
 * public because LibraryTests reuses it.
 */
using ObsaDex.CloudServices.Api.Apis;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.Apis.Library;
using ObsaDex.CloudServices.Api.Apis.Library.Model;
using ObsaDex.CloudServices.Api.Clients.Upload;
using ObsaDex.CloudServices.Api.OAuth;
using SharedLibrary.Product.Services.Captures;
using SharedLibrary.Product.Services.Configuration;
using Xunit;

namespace ObsaDex.Tests
{
    public class CapturesTests
    {
        /// <summary>
        /// One file request per id. With no ids the list is empty, which PublishCaptures refuses.
        /// </summary>
        private static CapturePublishRequest Publish(params string[] fileIds) => new CapturePublishRequest
        {
            PublishRequests = fileIds.Select(id => new CapturePublishFileRequest { ObsaDexFileId = id }).ToList()
        };

        /// <summary>
        /// All three base URLs end in "/", and GetApiBaseUrl hands the API one back exactly.
        /// Passing apiBaseUrl replaces only the API base.
        /// </summary>
        public static ServerConfiguration Configuration(string apiBaseUrl = null)
        {
            var configuration = new ServerConfiguration("product-client", "product-secret", "MarketplaceApi");
            configuration.SetUsernameAndPassword(Cloud.AnnEmail, Cloud.AnnPassword);
            configuration.SetBaseUrls(apiBaseUrl ?? Cloud.Url + "/", Cloud.Url + "/", Cloud.Url + "/");
            return configuration;
        }

        [Fact]
        public async Task StoredFilesArePublishedListedReadAndDeleted()
        {
            // Publishes here belong to "u-cat". The listing checks below expect exactly the two
            // publishes this test makes.
            IOauth2AccessTokenProvider cat = new ResourceOwnerPasswordCredentialAccessTokenProvider(Cloud.Config("tsc.default"), "cat@example.test", "cat-password");
            var storage = new StorageClient(cat, Cloud.Url);
            var first = storage.Upload(new MemoryStream(new byte[10]), "first.png");
            var second = storage.Upload(new MemoryStream(new byte[10]), "second.png");
            var api = new CapturesApi(cat, new ApiConfig(Cloud.Url));

            // Each request has one file, so each response holds exactly one job.
            var firstId = api.PublishCaptures(Publish(first.Id)).Jobs.Single().PublishId;
            var secondId = (await api.PublishCapturesAsync("u-cat", Publish(second.Id))).Jobs.Single().PublishId;

            // Listings keep publish order. StartIndex 1 skips the first publish, and Take 1 keeps
            // only the first. The overloads that take a user id name the same user the provider
            // signs in as.
            Assert.Equal(new[] { firstId, secondId }, api.ListCaptures().Publishes.Select(p => p.PublishId));
            Assert.Equal(new[] { secondId }, (await api.ListCapturesAsync(new CapturesApiPaginationOption { StartIndex = 1 })).Publishes.Select(p => p.PublishId));
            Assert.Equal(new[] { firstId }, api.ListCaptures("u-cat", new CapturesApiPaginationOption { Take = 1 }).Publishes.Select(p => p.PublishId));
            Assert.Equal(2, (await api.ListCapturesAsync("u-cat")).Publishes.Count);

            var detail = api.GetCaptureDetail(firstId);
            Assert.Equal(first.Id, detail.FileId);
            Assert.Equal("first.png", detail.Title);
            Assert.Equal(first.ContentUrl, detail.ContentUrl);
            Assert.Equal(second.Id, (await api.GetCaptureDetailAsync("u-cat", secondId)).FileId);

            // A delete answers true, and afterwards reading that publish throws
            // PublishDoesNotExistException.
            Assert.True(api.DeleteCapture(firstId));
            Assert.True(await api.DeleteCaptureAsync(secondId));
            Assert.Throws<PublishDoesNotExistException>(() => api.GetCaptureDetail(firstId));
            await Assert.ThrowsAsync<PublishDoesNotExistException>(() => api.GetCaptureDetailAsync(secondId));
        }

        [Fact]
        public async Task CaptureRules()
        {
            var api = new CapturesApi(Cloud.Ann(), new ApiConfig(Cloud.Url));

            // An empty list, a whitespace file id among valid ones, an empty publish id or a
            // whitespace id each give ArgumentException. A file id the server doesn't know gives
            // LibraryApiException, and a token it never issued gives UnauthorizedException.
            Assert.Throws<ArgumentException>(() => api.PublishCaptures(Publish()));
            Assert.Throws<ArgumentException>(() => api.PublishCaptures(Publish("file", " ")));
            Assert.Throws<ArgumentException>(() => api.GetCaptureDetail(""));
            Assert.Throws<ArgumentException>(() => api.DeleteCapture(null, " "));
            Assert.Throws<LibraryApiException>(() => api.PublishCaptures(Publish("no-such-file")));
            Assert.Throws<UnauthorizedException>(() => new CapturesApi(Cloud.InvalidToken(), new ApiConfig(Cloud.Url)).ListCaptures());
            await Assert.ThrowsAsync<UnauthorizedException>(() => new CapturesApi(Cloud.InvalidToken(), new ApiConfig(Cloud.Url)).ListCapturesAsync());
        }

        [Fact]
        public async Task TheCapturesClientPublishesListsAndDeletes()
        {
            var client = new CapturesClient(Configuration());
            var name = Guid.NewGuid().ToString("N") + ".png";

            // PublishCapture takes a title and a local file path and returns the publish id.
            // ListCaptures takes its two paging values as strings, and empty strings are accepted
            // too.
            var publishId = client.PublishCapture(name, StorageTests.TempFile(new byte[300]));
            Assert.Contains(client.ListCaptures("10", "0"), c => c.PublishId == publishId);
            Assert.Equal(name, client.GetCaptureDetail(publishId).Title);

            var progress = 0L;
            var completed = 0;
            // The progress handler keeps only the last BytesUploaded, so after a 500-byte upload
            // it must read 500. The completion event fires once. With true as the third argument
            // the local file is gone afterwards.
            client.OnStorageUploadProgressChanged += (s, e) => progress = e.BytesUploaded;
            client.OnStorageUploadCompleted += (s, e) => completed++;
            var local = StorageTests.TempFile(new byte[500]);
            var stored = await client.UploadFileToStorageAsync(local, "stored.png", true);
            Assert.Equal(500, progress);
            Assert.Equal(1, completed);
            Assert.False(File.Exists(local));

            // Publishes a file that is already stored, by its id, and returns the new publish id.
            var addedId = client.AddStoredFileToCaptures(stored.Id);
            Assert.Equal(stored.Id, client.GetCaptureDetail(addedId).FileId);
            Assert.True(client.DeleteCapture(publishId));
            Assert.DoesNotContain(client.ListCaptures("", ""), c => c.PublishId == publishId);
        }

        [Fact]
        public void TheCapturesClientSignsInAndPings()
        {
            var client = new CapturesClient(Configuration());

            Assert.Equal(Cloud.Url + "/", client.GetApiBaseUrl());
            Assert.False(string.IsNullOrEmpty(client.GetSignInToken()));
            Assert.True(client.PingServer());
            // Pointing the API base at loopback port 1 makes PingServer answer false rather than
            // throw.
            Assert.False(new CapturesClient(Configuration("http://127.0.0.1:1/")).PingServer());
        }
    }
}
