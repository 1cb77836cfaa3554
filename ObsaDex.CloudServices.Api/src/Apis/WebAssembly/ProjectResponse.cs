/*
 * Carries a project as the web-project service returns it. Project reads most of its getters
 * straight from this object and keeps its ETag for guarded writes.
 */
using System;
using ObsaDex.CloudServices.Api.Clients.WebAssembly;

namespace ObsaDex.CloudServices.Api.Apis.WebAssembly
{
    /// <summary>
    /// A project as the service holds it. ETag changes on every write.
    /// </summary>
    public class ProjectResponse
    {
        /// <summary>
        /// When a project is referred to before it is fetched, as in ProjectFactory.Existing, this
        /// is the only field that is set.
        /// </summary>
        public string Id { get; set; }
        public string Name { get; set; }
        public string Owner { get; set; }
        public string ProjectFileId { get; set; }
        public object ProjectFileData { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateModified { get; set; }
        public string Uri { get; set; }
        public string Thumbnail { get; set; }
        public string OutputId { get; set; }
        public string ServerUrl { get; set; }
        public PublishState PublishState { get; set; }
        /// <summary>
        /// Sent back as the eTag argument of UpdateProjectAsync when a write must be refused if the
        /// project has changed.
        /// </summary>
        public string ETag { get; set; }
    }
}
