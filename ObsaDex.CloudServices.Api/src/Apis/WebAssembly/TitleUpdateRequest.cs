/*
 * Holds the new title sent in a request that renames a project.
 */
namespace ObsaDex.CloudServices.Api.Apis.WebAssembly
{
    public class TitleUpdateRequest
    {
        public string Title { get; set; }
    }
}
