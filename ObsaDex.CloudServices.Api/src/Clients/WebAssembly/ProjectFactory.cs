/*
 * Hands out project objects that all share one IWebAssemblyApi, either built from a token provider
 * and config or passed in. New and Existing build objects locally without calling the service.
 * QueryAsync runs an OData query and wraps each result as an unfetched project.
 * NewProject.CreateAsync posts its creation parameters and returns the created project as a
 * fetched one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Apis;
using ObsaDex.CloudServices.Api.Apis.WebAssembly;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.Clients.WebAssembly
{
    /// <summary>
    /// Gives a caller the project objects; every call they make goes through the web-project API.
    /// </summary>
    public class ProjectFactory : IProjectFactory
    {
        private readonly IWebAssemblyApi _api;

        public ProjectFactory(IOauth2AccessTokenProvider accessTokenProvider, ApiConfig config)
            : this(new WebAssemblyApi(accessTokenProvider, config))
        {
        }

        public ProjectFactory(IWebAssemblyApi api)
        {
            _api = api;
        }

        public INewProject New()
        {
            return new NewProject(_api, new ProjectCreationParameters());
        }

        public IUnfetchedProject Existing(string projectId)
        {
            // Only the id is set, so the other getters return defaults until the project is
            // refreshed.
            return new Project(_api, new ProjectResponse { Id = projectId });
        }

        public Task<IEnumerable<IUnfetchedProject>> QueryAsync(string projectOdataQuery)
        {
            // ToList enumerates the results once, so repeated enumeration returns the same Project
            // objects instead of building new ones each time.
            return _api.GetProjectsAsync(projectOdataQuery)
                       .ContinueAndPropagateExceptions(projects => projects.Select(p => (IUnfetchedProject)new Project(_api, p)).ToList().AsEnumerable());
        }
    }

    /// <summary>
    /// A project that exists only here until CreateAsync makes it on the service.
    /// </summary>
    internal class NewProject : INewProject
    {
        private readonly IWebAssemblyApi _api;

        public NewProject(IWebAssemblyApi api, ProjectCreationParameters projectCreationParameters)
        {
            _api = api;
            ProjectCreationParameters = projectCreationParameters;
        }

        /// <summary>
        /// Settable so a caller can fill in name, owner and other fields before CreateAsync. New
        /// starts it with every field empty.
        /// </summary>
        public ProjectCreationParameters ProjectCreationParameters { get; set; }

        public Task<IFetchedProject> CreateAsync()
        {
            return _api.CreateProjectAsync(ProjectCreationParameters)
                       .ContinueAndPropagateExceptions(created => (IFetchedProject)new Project(_api, created));
        }
    }
}
