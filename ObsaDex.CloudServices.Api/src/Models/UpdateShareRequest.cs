namespace ObsaDex.CloudServices.Api.Models
{
    /// <summary>
    /// The share fields that can be changed; at least one must be set.
    /// </summary>
    public class UpdateShareRequest
    {
        public string FileId { get; set; }
        public string Privacy { get; set; }
    }
}
