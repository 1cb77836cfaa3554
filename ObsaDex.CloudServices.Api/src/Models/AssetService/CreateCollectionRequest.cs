namespace ObsaDex.CloudServices.Api.Models.AssetService
{
    /// <summary>
    /// A new collection; its name must be lower case.
    /// </summary>
    public class CreateCollectionRequest
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
