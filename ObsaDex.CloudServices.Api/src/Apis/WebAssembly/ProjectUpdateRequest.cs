/*
 * Holds the editable fields Project.UpdateAsync sends when it saves a project.
 */
namespace ObsaDex.CloudServices.Api.Apis.WebAssembly
{
    public class ProjectUpdateRequest
    {
        public string Name { get; set; }
        public string Owner { get; set; }
        public object ProjectFileData { get; set; }
    }
}
