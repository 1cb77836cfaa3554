/*
 * Tests library destinations and publishes through LibraryClient, built on the ServerConfiguration
 * from CapturesTests. LibraryApi is used directly for the lower-level refusals. Files are first
 * uploaded to storage, then put in a destination. That returns a job, and reading the job back
 * gives the publish id used for listing and details. The tests rely on seeded destinations:
 * "d-drive" and "d-video" for the default user, and "d-box" and "d-bin" for the second user, which
 * the removal test deletes.
 */
using ObsaDex.CloudServices.Api.Apis;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.Apis.Library;
using ObsaDex.CloudServices.Api.Apis.Library.Model;
using ObsaDex.CloudServices.Api.Clients.Upload;
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.Services.Configuration;
using Xunit;

namespace ObsaDex.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// The credentials passed here are set after Configuration() sets the default ones, so a
        /// test can sign in as another seeded user.
        /// </summary>
        private static LibraryClient Client(string email = Cloud.AnnEmail, string password = Cloud.AnnPassword)
        {
            var configuration = CapturesTests.Configuration();
            configuration.SetUsernameAndPassword(email, password);
            return new LibraryClient(configuration);
        }

        [Fact]
        public async Task DestinationsAndCloudPlacesAreFilteredByTheirActions()
        {
            var client = Client();

            // When several actions are given, a destination must support all of them. Browse plus
            // Upload leaves only "d-drive", while Upload alone keeps both destinations.
            Assert.Equal(new[] { "d-drive", "d-video" }, client.GetUserDestinations().Select(d => d.Id));
            Assert.Equal(new[] { "d-drive" }, client.GetUserDestinations(DestinationAction.Browse, DestinationAction.Upload).Select(d => d.Id));
            Assert.Equal(new[] { "d-drive", "d-video" }, (await client.GetUserDestinationsAsync(DestinationAction.Upload)).Select(d => d.Id));

            // Places come back in destination order with indexes 0 and 1. Filtering by Browse
            // leaves the single drive place at index 0.
            var places = client.GetCloudPlaces();
            Assert.Equal(new uint[] { 0, 1 }, places.Select(p => p.PlaceIndex));
            Assert.Equal("Video site", places[1].Name);
            Assert.Equal("ann-videos", places[1].AccountName);
            var browsable = client.GetCloudPlaces(DestinationAction.Browse).Single();
            Assert.Equal(0u, browsable.PlaceIndex);
            Assert.Equal("d-drive", browsable.DestinationId);
            Assert.Equal("http://localhost/logos/drive.png", browsable.LogoLocation);
        }

        [Fact]
        public async Task FilesArePutInDestinationsAndTheirPublishesRead()
        {
            var client = Client();
            var drive = client.GetUserDestinations().Single(d => d.Id == "d-drive");
            var folderFile = await client.UploadFileToStorageAsync(StorageTests.TempFile(new byte[50]), "folder.bin");
            var file = await client.UploadFileToStorageAsync(StorageTests.TempFile(new byte[80]), "inside.bin");

            // PutFileInDestination returns a job response, and GetJobUpdate reads it back as
            // "Done" with the new publish id. The file put here is later found as a folder in the
            // top-level listing.
            var folderJob = client.GetJobUpdate(client.PutFileInDestination(folderFile, "d-drive"));
            Assert.Equal("Done", folderJob.State);
            var folder = client.ListPublishes(drive).Publishes.Single(p => p.Id == folderJob.PublishId);
            var byDestination = await client.GetJobUpdateAsync(client.PutFileInDestination(file, drive));
            // The overloads take a Destination, a destination id, a folder PublishSummary or a
            // folder id. The last two put the same file inside the folder.
            var inFolder = client.GetJobUpdate(client.PutFileInDestination(file, drive, folder));
            var inFolderById = client.GetJobUpdate(client.PutFileInDestination(file, "d-drive", folder.Id));

            var top = (await client.ListPublishesAsync(drive)).Publishes;
            Assert.Contains(top, p => p.Id == byDestination.PublishId && p.FileId == file.Id);
            Assert.True(top.Single(p => p.Id == folder.Id).IsFolder);
            // The nested listing holds only the two in-folder publishes, in the order they were
            // put. The top-level publish of the same file is not in it.
            Assert.Equal(new[] { inFolder.PublishId, inFolderById.PublishId }, client.ListNestedPublishes(drive, folder).Publishes.Select(p => p.Id));
            Assert.Equal(2, (await client.ListNestedPublishesAsync(drive, folder)).Publishes.Count);

            var nested = client.ListNestedPublishes(drive, folder).Publishes[0];
            Assert.Equal(file.Id, client.GetPublishDetail("d-drive", inFolder.PublishId).FileId);
            Assert.Equal("inside.bin", client.GetPublishDetail(drive, nested).Title);
            Assert.Equal("d-drive", (await client.GetPublishDetailAsync("d-drive", folder.Id)).DestinationId);
            // A publish's Url equals the content URL of the stored file it came from.
            Assert.Equal(file.ContentUrl, (await client.GetPublishDetailAsync(drive, nested)).Url);
        }

        [Fact]
        public async Task StorageMakesAFileFromAPublish()
        {
            var client = Client();
            // 300 bytes made by casting i to byte. That wraps at 256, so the bytes run 0..255 and
            // then 0..43, and the content can't pass as all zeros or a repeated single value.
            var content = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            var file = await client.UploadFileToStorageAsync(StorageTests.TempFile(content), "published.bin");
            var publishId = client.GetJobUpdate(client.PutFileInDestination(file, "d-video")).PublishId;
            var storage = new StorageClient(Cloud.Ann(), Cloud.Url);

            // Each call makes a new stored file from the publish, with its own id but the same
            // bytes, read back through its content URL.
            var copy = storage.CreateFileFromDestinationAndPublishId("d-video", publishId);
            var copyAsync = await storage.CreateFileFromDestinationAndPublishIdAsync("d-video", publishId);

            Assert.NotEqual(file.Id, copy.Id);
            Assert.Equal(content, StorageTests.Read(copy.ContentUrl));
            Assert.Equal(content, StorageTests.Read(copyAsync.ContentUrl));
        }

        [Fact]
        public async Task RemovedDestinationsAreGoneWithTheirPublishes()
        {
            var client = Client("bob@example.test", "bob-password");
            var destinations = client.GetUserDestinations();
            var box = destinations.Single(d => d.Id == "d-box");
            var bin = destinations.Single(d => d.Id == "d-bin");

            // Both removals answer true. The second user then has no destinations left, and
            // listing a removed destination's publishes throws DestinationDoesNotExistException.
            Assert.True(client.RemoveDestination(box));
            Assert.True(await client.RemoveDestinationAsync(bin));

            Assert.Empty(client.GetUserDestinations());
            Assert.Throws<DestinationDoesNotExistException>(() => client.ListPublishes(box));
            await Assert.ThrowsAsync<DestinationDoesNotExistException>(() => client.ListPublishesAsync(bin));
        }

        [Fact]
        public async Task LibraryRefusals()
        {
            var client = Client();
            var api = new LibraryApi(Cloud.Ann(), new ApiConfig(Cloud.Url));
            // A Destination with only an unknown Id is enough to be refused.
            var unknown = new Destination { Id = "no-such-destination" };

            Assert.Throws<DestinationDoesNotExistException>(() => client.ListPublishes(unknown));
            Assert.Throws<DestinationDoesNotExistException>(() => client.PutFileInDestination(new ObsaDex.CloudServices.Api.ObsaDexFile { Id = "x" }, unknown));
            Assert.Throws<PublishDoesNotExistException>(() => client.GetPublishDetail("d-drive", "no-such-publish"));
            await Assert.ThrowsAsync<PublishDoesNotExistException>(() => client.ListNestedPublishesAsync(new Destination { Id = "d-drive" }, new PublishSummary { Id = "no-such-publish" }));
            Assert.Throws<JobDoesNotExistException>(() => client.GetJobUpdate(new CreateJobResponse { JobId = "no-such-job" }));
            // These LibraryApi calls take a leading argument before the ids, and null is passed
            // there.
            await Assert.ThrowsAsync<JobDoesNotExistException>(() => api.GetJobAsync(null, "no-such-job"));
            // An unknown file id gives LibraryApiException, while an empty or whitespace id gives
            // ArgumentException.
            Assert.Throws<LibraryApiException>(() => api.PutFileInDestination(null, "d-drive", "no-such-file", null));
            Assert.Throws<ArgumentException>(() => api.GetPublishDetail(null, " ", "p"));
            Assert.Throws<ArgumentException>(() => api.PutFileInDestination(null, "d-drive", "", null));
            Assert.Throws<UnauthorizedException>(() => new LibraryApi(Cloud.InvalidToken(), new ApiConfig(Cloud.Url)).ListDestinations(null));
            await Assert.ThrowsAsync<UnauthorizedException>(() => new LibraryApi(Cloud.InvalidToken(), new ApiConfig(Cloud.Url)).ListDestinationsAsync(Cloud.AnnId));
        }
    }
}
