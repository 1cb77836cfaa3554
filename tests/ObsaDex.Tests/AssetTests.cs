/*
 * Tests the asset service through AssetClient, plus one direct AssetApi call. The client is built
 * from an AssetConfig with client id, secret, callback and the "tsc.asset.modify" scope. Because
 * the server is shared across tests, every test makes its collections under new unique names. The
 * tests cover the full life of collections and assets, read-only access without authentication,
 * and the argument and existence rules that make calls throw.
 */
using ObsaDex.CloudServices.Api.Apis;
using ObsaDex.CloudServices.Api.Apis.AssetService;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.Apis.Exceptions;
using ObsaDex.CloudServices.Api.Clients.AssetService;
using ObsaDex.CloudServices.Api.Models.AssetService;
using Xunit;

namespace ObsaDex.Tests
{
    public class AssetTests
    {
        /// <summary>
        /// Returns a new client on every call. With needsAuth false the client can still read but
        /// is refused on writes.
        /// </summary>
        private static AssetClient Client(bool needsAuth = true) =>
            new AssetClient(new AssetConfig(Cloud.Url, "product-client", "product-secret", new Uri("http://localhost/callback"), Cloud.Url, "tsc.asset.modify"), needsAuth);

        /// <summary>
        /// "c" plus the Guid's 32 lowercase hex digits, so names never collide and pass the
        /// lowercase rule that "Upper" breaks below.
        /// </summary>
        private static string NewName() => "c" + Guid.NewGuid().ToString("N");

        [Fact]
        public async Task CollectionsAndTheirAssetsAreMadeReadAndDeleted()
        {
            var client = Client();
            var name = NewName();
            // Both dates are UTC. The read-back converts the returned dates to UTC before
            // comparing, so the check holds whatever kind the client returns.
            var start = new DateTime(2026, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            var end = new DateTime(2027, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            client.CreateCollection(name, "Banners", "Banner texts");
            Assert.Contains(client.GetAllCollections(), c => c.Name == name && c.Title == "Banners");
            client.CreateAsset(name, "welcome", start, end, "Hello");
            // CreateAsset returns the asset it made, content included.
            var created = client.CreateAsset(name, "goodbye", start, end, "Bye");
            Assert.Equal("Bye", created.Content);

            var welcome = client.GetAsset(name, "welcome");
            Assert.Equal("Hello", welcome.Content);
            Assert.Equal(start, welcome.StartDate.ToUniversalTime());
            Assert.Equal(end, welcome.EndDate.ToUniversalTime());
            // Assets are listed by name, so "goodbye" comes before "welcome" even though it was
            // created second. The filter expression narrows the list to the asset whose content
            // matches.
            Assert.Equal(new[] { "goodbye", "welcome" }, client.GetAssetsInCollection(name).Select(a => a.Name));
            Assert.Equal(new[] { "welcome" }, client.GetAssetsInCollection(name, "Content eq 'Hello'").Select(a => a.Name));

            client.DeleteAsset(name, "welcome");
            Assert.Equal(new[] { "goodbye" }, client.GetAssetsInCollection(name).Select(a => a.Name));
            client.DeleteCollection(name);
            Assert.DoesNotContain(client.GetAllCollections(), c => c.Name == name);

            // The async calls repeat the collection cycle on a second name, so they don't depend
            // on the first collection being gone.
            var asyncName = NewName();
            await client.CreateCollectionAsync(asyncName, "Async", "Made async");
            Assert.Contains(await client.GetAllCollectionsAsync(), c => c.Name == asyncName);
            await client.DeleteCollectionAsync(asyncName);
            Assert.DoesNotContain(await client.GetAllCollectionsAsync(), c => c.Name == asyncName);
        }

        [Fact]
        public void WithoutAuthenticationReadsWorkAndWritesAreRefused()
        {
            var name = NewName();
            // Writes here use authenticating clients. Only the reads go through the anonymous one.
            Client().CreateCollection(name, "Open", "Readable by all");
            Client().CreateAsset(name, "note", DateTime.UtcNow, DateTime.UtcNow.AddDays(1), "text");
            var anonymous = Client(needsAuth: false);

            Assert.Contains(anonymous.GetAllCollections(), c => c.Name == name);
            Assert.Equal("text", anonymous.GetAsset(name, "note").Content);
            // The client refuses an anonymous write with AssetClientException. An AssetApi given
            // only an ApiConfig, with no token provider, throws UnauthorizedException instead.
            Assert.Throws<AssetClientException>(() => anonymous.CreateCollection(NewName(), "t", "d"));
            Assert.Throws<UnauthorizedException>(() => new AssetApi(new ApiConfig(Cloud.Url)).CreateAsset(
                new CreateAssetRequest { CollectionName = name, Name = "other", Content = "x" }));
        }

        [Fact]
        public void AssetRules()
        {
            var client = Client();
            var name = NewName();
            client.CreateCollection(name, "Rules", "For the rules");
            client.CreateAsset(name, "taken", DateTime.UtcNow, DateTime.UtcNow, "x");

            // ArgumentException is thrown for an uppercase collection name, for empty names, for
            // an empty title, content or asset name, and for a whitespace-only description or
            // asset name.
            Assert.Throws<ArgumentException>(() => client.CreateCollection("Upper", "t", "d"));
            Assert.Throws<ArgumentException>(() => client.CreateCollection("", "t", "d"));
            Assert.Throws<ArgumentException>(() => client.CreateCollection(NewName(), "", "d"));
            Assert.Throws<ArgumentException>(() => client.CreateCollection(NewName(), "t", " "));
            Assert.Throws<ArgumentException>(() => client.CreateAsset("Upper", "a", DateTime.UtcNow, DateTime.UtcNow, "x"));
            Assert.Throws<ArgumentException>(() => client.CreateAsset(name, "", DateTime.UtcNow, DateTime.UtcNow, "x"));
            Assert.Throws<ArgumentException>(() => client.CreateAsset(name, "a", DateTime.UtcNow, DateTime.UtcNow, ""));
            Assert.Throws<ArgumentException>(() => client.GetAsset(name, " "));
            Assert.Throws<ArgumentException>(() => client.DeleteCollection(""));

            // Reusing a collection or asset name throws ResourceAlreadyExistsException. An unknown
            // collection or asset throws ResourceDoesNotExistException, and that includes creating
            // an asset in a collection that doesn't exist.
            Assert.Throws<ResourceAlreadyExistsException>(() => client.CreateCollection(name, "t", "d"));
            Assert.Throws<ResourceAlreadyExistsException>(() => client.CreateAsset(name, "taken", DateTime.UtcNow, DateTime.UtcNow, "x"));
            Assert.Throws<ResourceDoesNotExistException>(() => client.CreateAsset(NewName(), "a", DateTime.UtcNow, DateTime.UtcNow, "x"));
            Assert.Throws<ResourceDoesNotExistException>(() => client.GetAsset(name, "missing"));
            Assert.Throws<ResourceDoesNotExistException>(() => client.GetAssetsInCollection(NewName()));
            Assert.Throws<ResourceDoesNotExistException>(() => client.DeleteAsset(name, "missing"));
            Assert.Throws<ResourceDoesNotExistException>(() => client.DeleteCollection(NewName()));
        }
    }
}
