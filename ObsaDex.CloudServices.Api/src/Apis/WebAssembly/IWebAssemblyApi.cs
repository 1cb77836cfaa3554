/*
 * Declares the task-based project calls: fetch one project by identifier, list all projects or
 * those matching an OData parameter string, create, update with or without an ETag, delete, and
 * set a title.
 */
namespace ObsaDex.CloudServices.Api.Apis.WebAssembly {

   using System.Threading.Tasks;
   using System.Collections.Generic;

   public interface IWebAssemblyApi {

      Task<ProjectResponse> GetProjectAsync(string identifier);

      Task<IEnumerable<ProjectResponse>> GetProjectsAsync();

      Task<IEnumerable<ProjectResponse>> GetProjectsAsync(string odataParameters);

      Task<ProjectResponse> CreateProjectAsync(ProjectCreationParameters projectCreationParameters);

      Task<ProjectResponse> UpdateProjectAsync(string identifier, ProjectUpdateRequest projectUpdateParameter);

      /// <summary>
      /// This overload passes an ETag with the identifier; the overload above it has no ETag
      /// argument.
      /// </summary>
      Task<ProjectResponse> UpdateProjectAsync(string identifier, string eTag, ProjectUpdateRequest projectUpdateParameter);

      Task DeleteProjectAsync(string identifier);

      Task<ProjectResponse> SetTitleAsync(string identifier, string newTitle);
   }
}
