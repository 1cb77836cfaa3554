/*
 * Tests web projects at two levels: WebAssemblyApi's direct create, read, list, update, title and
 * delete calls, and the project objects from ProjectFactory, which hold local fields and fetch,
 * update, duplicate and delete through the API. Updates carry an ETag: an update checked against a
 * stale ETag throws ObjectModifiedException, while a forced one overwrites. Each test names its
 * projects uniquely so that name filters return only its own projects.
 */
using ObsaDex.CloudServices.Api.Apis;
using ObsaDex.CloudServices.Api.Apis.WebAssembly;
using ObsaDex.CloudServices.Api.Clients.WebAssembly;
using Xunit;

namespace ObsaDex.Tests
{
    public class WebProjectTests
    {
        private static WebAssemblyApi Api() => new WebAssemblyApi(Cloud.Ann(), new ApiConfig(Cloud.Url));

        /// <summary>
        /// A "p" prefix plus a GUID gives a name no other test uses.
        /// </summary>
        private static string NewName() => "p" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// The scene count is stored as a long because read-back values are compared as 3L, not 3.
        /// </summary>
        private static Dictionary<string, object> Data(long scenes) => new Dictionary<string, object> { ["scenes"] = scenes };

        [Fact]
        public async Task TheApiCreatesReadsListsUpdatesAndDeletesProjects()
        {
            var api = Api();
            var name = NewName();

            var created = await api.CreateProjectAsync(new ProjectCreationParameters { Name = name, ProjectFileData = Data(3), MultiplexingHint = "route-1" });
            var second = await api.CreateProjectAsync(new ProjectCreationParameters { Name = name });
            var read = await api.GetProjectAsync(created.Id);
            Assert.Equal(name, read.Name);
            Assert.Equal(Cloud.AnnId, read.Owner);
            Assert.Equal(3L, ((IDictionary<string, object>)read.ProjectFileData)["scenes"]);
            Assert.Equal(PublishState.Unpublished, read.PublishState);

            Assert.Contains(await api.GetProjectsAsync(), p => p.Id == created.Id);
            // The name filter returns both projects in creation order, and adding $top=1 keeps
            // only the first.
            Assert.Equal(new[] { created.Id, second.Id }, (await api.GetProjectsAsync("$filter=Name eq '" + name + "'")).Select(p => p.Id));
            Assert.Equal(new[] { created.Id }, (await api.GetProjectsAsync("$filter=Name eq '" + name + "'&$top=1")).Select(p => p.Id));

            // The overload without an ETag forces the write, and its result's ETag is then used to
            // check the next update.
            var forced = await api.UpdateProjectAsync(created.Id, new ProjectUpdateRequest { ProjectFileData = Data(4) });
            var checkedUpdate = await api.UpdateProjectAsync(created.Id, forced.ETag, new ProjectUpdateRequest { Owner = "u-bob" });
            Assert.NotEqual(forced.ETag, checkedUpdate.ETag);
            Assert.Equal("u-bob", checkedUpdate.Owner);
            // Fields left out of an update keep their values, so the owner change leaves scenes at
            // 4.
            Assert.Equal(4L, ((IDictionary<string, object>)checkedUpdate.ProjectFileData)["scenes"]);
            // forced.ETag went stale with the checked update above, so this update is refused.
            await Assert.ThrowsAsync<ObjectModifiedException>(() => api.UpdateProjectAsync(created.Id, forced.ETag, new ProjectUpdateRequest { Name = "stale" }));
            Assert.Equal("Retitled", (await api.SetTitleAsync(created.Id, "Retitled")).Name);

            await api.DeleteProjectAsync(created.Id);
            var gone = await Assert.ThrowsAsync<WebAssemblyException>(() => api.GetProjectAsync(created.Id));
            // Service errors arrive as WebAssemblyException with the HTTP status in the message.
            Assert.Contains("404", gone.Message);
            // A blank id throws ArgumentException from the call itself, before any task is
            // returned.
            Assert.IsType<ArgumentException>(Record.Exception(() => (object)api.GetProjectAsync(" ")));
        }

        [Fact]
        public async Task TheProjectObjectsWorkThroughTheApi()
        {
            var factory = new ProjectFactory(Cloud.Ann(), new ApiConfig(Cloud.Url));
            var name = NewName();
            var newProject = factory.New();
            newProject.ProjectCreationParameters.Name = name;
            newProject.ProjectCreationParameters.ProjectFileData = Data(1);

            var fetched = await newProject.CreateAsync();
            Assert.Equal(name, fetched.ProjectName);
            Assert.Equal(Cloud.AnnId, fetched.ProjectOwner);
            Assert.False(string.IsNullOrEmpty(fetched.ProjectFileId));
            Assert.False(string.IsNullOrEmpty(fetched.ProjectUri));

            var sameProject = await factory.Existing(fetched.ProjectId).FetchAsync();
            Assert.Equal(fetched.DateCreated, sameProject.DateCreated);
            Assert.Equal(new[] { fetched.ProjectId }, (await factory.QueryAsync("$filter=Name eq '" + name + "'")).Select(p => p.ProjectId));

            // A second object for the same id acts as another writer; its forced update changes
            // the ETag that fetched still holds.
            var otherWriter = factory.Existing(fetched.ProjectId);
            otherWriter.ProjectFileData = Data(2);
            await otherWriter.ForceUpdateAsync();
            fetched.ProjectName = "mine";
            await Assert.ThrowsAsync<ObjectModifiedException>(() => fetched.UpdateAsync(ETagOption.RejectIfChanged));
            // AlwaysUpdate writes fetched's own fields over the other writer's, so after the
            // refresh scenes is back at 1 and the name is "mine".
            await fetched.UpdateAsync(ETagOption.AlwaysUpdate);
            await sameProject.RefreshAsync();
            Assert.Equal("mine", sameProject.ProjectName);
            Assert.Equal(1L, ((IDictionary<string, object>)sameProject.ProjectFileData)["scenes"]);
            // sameProject's ETag is current after the refresh, so this checked update goes
            // through.
            await sameProject.UpdateAsync(ETagOption.RejectIfChanged);

            // Duplicate copies the name and data into a new project tied to another server URL.
            var copy = await fetched.Duplicate("http://localhost/other-server").CreateAsync();
            Assert.NotEqual(fetched.ProjectId, copy.ProjectId);
            Assert.Equal("mine", copy.ProjectName);
            Assert.Equal("http://localhost/other-server", copy.ServerUrl);
            Assert.Equal(1L, ((IDictionary<string, object>)copy.ProjectFileData)["scenes"]);

            await copy.SetTitleAsync("copy");
            Assert.Equal("copy", copy.ProjectName);
            await factory.Existing(copy.ProjectId).SetTitleAsync("copy again");
            await copy.DeleteAsync();
            await factory.Existing(fetched.ProjectId).DeleteAsync();
            await Assert.ThrowsAsync<WebAssemblyException>(() => factory.Existing(copy.ProjectId).FetchAsync());
            // After deletion, both fetching by id and refreshing an object already held fail.
            await Assert.ThrowsAsync<WebAssemblyException>(() => fetched.RefreshAsync());
        }

        [Fact]
        public async Task WebProjectRefusals()
        {
            var api = new WebAssemblyApi(Cloud.InvalidToken(), new ApiConfig(Cloud.Url));

            // An invalid token shows up as 401 in the exception message.
            var refused = await Assert.ThrowsAsync<WebAssemblyException>(() => api.GetProjectsAsync());
            Assert.Contains("401", refused.Message);
            await Assert.ThrowsAsync<WebAssemblyException>(() => Api().DeleteProjectAsync("no-such-project"));
            await Assert.ThrowsAsync<WebAssemblyException>(() => Api().GetProjectsAsync("$filter=nonsense"));
        }
    }
}
