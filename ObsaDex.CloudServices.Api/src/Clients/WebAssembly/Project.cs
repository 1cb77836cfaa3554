/*
 * Wraps one project on the web-project service behind both the unfetched and the fetched project
 * interfaces. It keeps the last ProjectResponse it got and reads the id, dates, URI, thumbnail and
 * publish state straight from it. Name, owner and file data are copied out into settable
 * properties that a caller edits and UpdateAsync sends. Every update, retitle and refresh passes
 * the service's reply to Load, which replaces the stored response and overwrites local edits.
 * FetchAsync instead returns a new Project and leaves this one unchanged.
 */
using System;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Apis.WebAssembly;
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.Clients.WebAssembly
{
    /// <summary>
    /// A project on the service. Unfetched, it knows its id and what the caller sets; fetched, it
    /// holds what the service sent and the ETag it was sent with, and every write takes in the
    /// service's answer.
    /// </summary>
    internal class Project : IUnfetchedProject, IFetchedProject
    {
        private readonly IWebAssemblyApi _api;
        /// <summary>
        /// Replaced whole by Load. For a project made by ProjectFactory.Existing it holds only the
        /// id until a refresh.
        /// </summary>
        private ProjectResponse _project;

        public Project(IWebAssemblyApi api, ProjectResponse project)
        {
            _api = api;
            Load(project);
        }

        public string ProjectId { get { return _project.Id; } }
        public string ProjectName { get; set; }
        public string ProjectOwner { get; set; }
        public Object ProjectFileData { get; set; }
        public string ProjectFileId { get { return _project.ProjectFileId; } }
        public DateTime DateCreated { get { return _project.DateCreated; } }
        public DateTime DateModified { get { return _project.DateModified; } }
        public string ProjectUri { get { return _project.Uri; } }
        public string Thumbnail { get { return _project.Thumbnail; } }
        public string OutputId { get { return _project.OutputId; } }
        public string ServerUrl { get { return _project.ServerUrl; } }
        public PublishState PublishState { get { return _project.PublishState; } }

        public Task ForceUpdateAsync()
        {
            return UpdateAsync(ETagOption.AlwaysUpdate);
        }

        /// <summary>
        /// RejectIfChanged sends the ETag this project was fetched with, so the service refuses
        /// the write if the project changed since.
        /// </summary>
        public Task UpdateAsync(ETagOption etagOption)
        {
            var update = new ProjectUpdateRequest { Name = ProjectName, Owner = ProjectOwner, ProjectFileData = ProjectFileData };
            // "*" is the HTTP wildcard that matches any current ETag, so AlwaysUpdate writes even
            // if the project has changed on the service.
            var eTag = etagOption == ETagOption.RejectIfChanged ? _project.ETag : "*";
            // On success the reply replaces the stored state, including the new ETag, so a later
            // RejectIfChanged update checks against that ETag.
            return _api.UpdateProjectAsync(ProjectId, eTag, update).ContinueAndPropagateExceptions(Load);
        }

        public Task SetTitleAsync(string newTitle)
        {
            // The reply to the rename is loaded, so name, owner and file data are reset to what
            // the service returned.
            return _api.SetTitleAsync(ProjectId, newTitle).ContinueAndPropagateExceptions(Load);
        }

        public Task DeleteAsync()
        {
            return _api.DeleteProjectAsync(ProjectId);
        }

        public Task<IFetchedProject> FetchAsync()
        {
            // Builds a separate Project from the reply rather than loading it into this one.
            return _api.GetProjectAsync(ProjectId).ContinueAndPropagateExceptions(project => (IFetchedProject)new Project(_api, project));
        }

        public Task RefreshAsync()
        {
            return _api.GetProjectAsync(ProjectId).ContinueAndPropagateExceptions(Load);
        }

        public INewProject Duplicate(string transferServerUrl)
        {
            // Copies only name, owner and file data, with the given server URL. Nothing is created
            // on the service until the returned object's CreateAsync runs.
            return new NewProject(_api, new ProjectCreationParameters
                                            {
                                                Name = ProjectName,
                                                Owner = ProjectOwner,
                                                ProjectFileData = ProjectFileData,
                                                ServerUrl = transferServerUrl
                                            });
        }

        /// <summary>
        /// Returns true so it can be passed where a continuation with a result is expected. It
        /// discards any unsaved edits to name, owner and file data.
        /// </summary>
        private bool Load(ProjectResponse project)
        {
            _project = project;
            ProjectName = project.Name;
            ProjectOwner = project.Owner;
            ProjectFileData = project.ProjectFileData;
            return true;
        }
    }
}
