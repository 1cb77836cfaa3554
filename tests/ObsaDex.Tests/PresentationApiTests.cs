/*
 * Tests the presentation APIs against the in-process cloud: shares, owned videos, user groups,
 * group members and media, instance information and media posting. The Video helper uploads 100
 * bytes to storage as an .mp4 and then posts media info for that file. The tags it posts drive the
 * isDownloadable filters: a video tagged "downloadable" counts as downloadable and an untagged one
 * does not. The owned-video and group checks expect exact lists in creation order, and paging
 * starts after the id given as from.
 */
using ObsaDex.CloudServices.Api;
using ObsaDex.CloudServices.Api.Apis;
using ObsaDex.CloudServices.Api.Apis.Presentation;
using ObsaDex.CloudServices.Api.Apis.Presentation.Model;
using ObsaDex.CloudServices.Api.Clients.Upload;
using ObsaDex.CloudServices.Api.Models;
using ObsaDex.CloudServices.Api.OAuth;
using Xunit;

namespace ObsaDex.Tests
{
    public class PresentationApiTests
    {
        /// <summary>
        /// A new ApiConfig on every access, pointing at the running app.
        /// </summary>
        private static ApiConfig Api => new ApiConfig(Cloud.Url);

        /// <summary>
        /// Signs in as "u-cat" so its owned-video list holds only what this class makes.
        /// </summary>
        private static IOauth2AccessTokenProvider Cat() =>
            new ResourceOwnerPasswordCredentialAccessTokenProvider(Cloud.Config("tsc.default"), "cat@example.test", "cat-password");

        /// <summary>
        /// Uploads a video and posts its media info; returns its file id.
        /// </summary>
        private static string Video(IOauth2AccessTokenProvider provider, string title, params string[] tags)
        {
            var file = new StorageClient(provider, Cloud.Url).Upload(new MemoryStream(new byte[100]), title + ".mp4");
            // With no tags passed, the media info gets an empty tag list.
            new MediaApi(provider, Api).PostMedia(new MediaInfo { VideoId = file.Id, Title = title, Tags = tags.ToList() });
            return file.Id;
        }

        [Fact]
        public async Task SharesAreUpdated()
        {
            var shareApi = new ShareApi(Cloud.Ann(), Api);
            var share = shareApi.CreateShare(new CreateShareRequest { Title = "Shared", Privacy = "private" });

            // Updates change only the fields that are set: the later FileId update leaves privacy
            // "public". A request with nothing set, or an empty hash, gives ArgumentException, and
            // an unknown hash gives UpdateShareException.
            shareApi.UpdateShare(share.Hash, new UpdateShareRequest { Privacy = "public" });
            Assert.Equal("public", shareApi.GetShare(share.Hash).Privacy);
            await shareApi.UpdateShareAsync(share.Hash, new UpdateShareRequest { FileId = "file-1" });
            var updated = await shareApi.GetShareAsync(share.Hash);
            Assert.Equal("file-1", updated.FileId);
            Assert.Equal("public", updated.Privacy);

            Assert.Throws<ArgumentException>(() => shareApi.UpdateShare(share.Hash, new UpdateShareRequest()));
            Assert.Throws<ArgumentException>(() => shareApi.UpdateShare("", new UpdateShareRequest { Privacy = "public" }));
            Assert.Throws<UpdateShareException>(() => shareApi.UpdateShare("no-such-hash", new UpdateShareRequest { Privacy = "public" }));
        }

        [Fact]
        public async Task OwnedVideosArePagedAndFilteredForMeOrAnId()
        {
            var cat = Cat();
            var first = Video(cat, "first", "downloadable");
            var second = Video(cat, "second");
            var file = new StorageClient(cat, Cloud.Url).Upload(new MemoryStream(new byte[100]), "third.mp4");
            await new MediaApi(cat, Api).PostMediaAsync(new MediaInfo { VideoId = file.Id, Title = "third", Tags = new List<string> { "downloadable" } });
            var userApi = new UserApi(cat, Api);

            // Local helper that reduces a page of owned videos to its ids, in order.
            async Task<string[]> Owned(GetOwnedVideosRequest request) => (await userApi.GetOwnedVideosAsync(request)).Select(m => m.Id).ToArray();

            Assert.Equal(new[] { first, second, file.Id }, await Owned(new GetOwnedVideosRequest()));
            // From first with take 1 returns only second, so paging starts after the from id. The
            // isDownloadable checks pick out the tagged first and third, or the untagged second.
            // "me" and null both act as the signed-in user.
            Assert.Equal(new[] { second }, await Owned(new GetOwnedVideosRequest("u-cat", take: 1, from: first)));
            Assert.Equal(new[] { first, file.Id }, await Owned(new GetOwnedVideosRequest("me", isDownloadable: true)));
            Assert.Equal(new[] { second }, await Owned(new GetOwnedVideosRequest(null, isDownloadable: false)));
        }

        [Fact]
        public async Task UserGroupsArePagedForMeOrAnId()
        {
            var userApi = new UserApi(Cloud.Ann(), Api);

            async Task<string[]> Groups(GetUserGroupsRequest request) => (await userApi.GetGroupsAsync(request)).Select(g => g.Id).ToArray();

            // Groups come in the order "g-team", "g-club". Take 1 keeps the first, and from
            // "g-team" starts after it. An unknown user id gives EntityNotFoundException.
            Assert.Equal(new[] { "g-team", "g-club" }, await Groups(new GetUserGroupsRequest()));
            Assert.Equal(new[] { "g-team" }, await Groups(new GetUserGroupsRequest(Cloud.AnnId, take: 1)));
            Assert.Equal(new[] { "g-club" }, await Groups(new GetUserGroupsRequest(Cloud.AnnId, from: "g-team")));
            await Assert.ThrowsAsync<EntityNotFoundException>(() => userApi.GetGroupsAsync(new GetUserGroupsRequest("no-such-user")));
        }

        [Fact]
        public async Task GroupsHoldMembersAndVideos()
        {
            var ann = Cloud.Ann();
            var groupApi = new GroupApi(ann, Api);
            var shareApi = new ShareApi(ann, Api);
            var downloadable = shareApi.CreateShare(new CreateShareRequest { Title = "d", FileId = Video(ann, "group video", "downloadable") });
            var plain = shareApi.CreateShare(new CreateShareRequest { Title = "p", FileId = Video(ann, "plain group video") });
            // A second share of the same file as plain, so two shares point at one video.
            var secondPlain = shareApi.CreateShare(new CreateShareRequest { Title = "p2", FileId = plain.FileId });

            Assert.Contains(await groupApi.GetGroupMembersAsync("g-team"), m => m.ObsaDexId == Cloud.AnnId && m.Role == "Admin");

            await groupApi.AddMediaToGroupAsync(downloadable.Hash, "g-team");
            await groupApi.AddMediaToGroupAsync(secondPlain.Hash, "g-team");
            // Group media is listed by file id. Paging from the downloadable file leaves only the
            // plain one.
            Assert.Equal(new[] { downloadable.FileId, plain.FileId }, (await groupApi.GetMediaAsync(new GetGroupMediaRequest("g-team"))).Select(m => m.Id));
            Assert.Equal(new[] { plain.FileId }, (await groupApi.GetMediaAsync(new GetGroupMediaRequest("g-team", isDownloadable: false))).Select(m => m.Id));
            Assert.Equal(new[] { plain.FileId }, (await groupApi.GetMediaAsync(new GetGroupMediaRequest("g-team", take: 5, from: downloadable.FileId))).Select(m => m.Id));
            await groupApi.RemoveMediaFromGroupAsync(downloadable.Hash, "g-team");
            // After the downloadable share is removed, the one remaining entry carries the hash of
            // the share it was added through and a time it was added.
            var listed = Assert.Single(await groupApi.GetMediaAsync(new GetGroupMediaRequest("g-team")));
            Assert.Equal(plain.FileId, listed.Id);
            Assert.Equal(secondPlain.Hash, listed.Hash);
            Assert.NotNull(listed.AddedToGroupDateTime);

            // Members are added by email with a role. Adding the same user again gives
            // UserAlreadyInGroupException. An unknown group gives EntityNotFoundException, an
            // unknown share hash gives ArgumentException, and a token the server never issued
            // gives UnauthorizedUserException.
            await groupApi.AddMemberToGroupAsync("cat@example.test", "Member", "g-team");
            Assert.Contains(await groupApi.GetGroupMembersAsync("g-team"), m => m.ObsaDexId == "u-cat");
            await Assert.ThrowsAsync<UserAlreadyInGroupException>(() => groupApi.AddMemberToGroupAsync("cat@example.test", "Member", "g-team"));
            await Assert.ThrowsAsync<EntityNotFoundException>(() => groupApi.GetGroupMembersAsync("no-such-group"));
            await Assert.ThrowsAsync<ArgumentException>(() => groupApi.AddMediaToGroupAsync("no-such-hash", "g-team"));
            await Assert.ThrowsAsync<UnauthorizedUserException>(() => new GroupApi(Cloud.InvalidToken(), Api).GetGroupMembersAsync("g-team"));
        }

        [Fact]
        public async Task InstanceInformationNeedsNoToken()
        {
            // InstanceApi is built from the ApiConfig alone, with no token provider, and still
            // gets the server's client id and a description.
            var instanceApi = new InstanceApi(Api);

            Assert.Equal("product-client", instanceApi.GetServerInformation().ClientId);
            Assert.False(string.IsNullOrEmpty((await instanceApi.GetServerInformationAsync()).InstanceDescription));
        }

        [Fact]
        public async Task MediaForAnUnknownFileIsRefused()
        {
            var mediaApi = new MediaApi(Cloud.Ann(), Api);

            // Posting media info for a file id the server doesn't know gives PostMediaException,
            // both sync and async.
            Assert.Throws<PostMediaException>(() => mediaApi.PostMedia(new MediaInfo { VideoId = "no-such-file", Title = "x" }));
            await Assert.ThrowsAsync<PostMediaException>(() => mediaApi.PostMediaAsync(new MediaInfo { VideoId = "no-such-file", Title = "x" }));
        }
    }
}
