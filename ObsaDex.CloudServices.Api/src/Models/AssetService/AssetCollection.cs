/*
 * Describes an asset collection by its name, title and description.
 */
namespace ObsaDex.CloudServices.Api.Models.AssetService
{
    public class AssetCollection
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
