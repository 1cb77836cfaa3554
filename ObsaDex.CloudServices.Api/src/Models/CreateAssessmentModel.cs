namespace ObsaDex.CloudServices.Api.Models
{
    /// <summary>
    /// What a caller gives to create a quiz for stored media.
    /// </summary>
    public class CreateAssessmentModel
    {
        public string StorageMediaId { get; set; }
        public string Title { get; set; }
        public string Email { get; set; }
        public bool GatherViewersIdentity { get; set; }
        public string ShareUrl { get; set; }
        public string EmbedUrl { get; set; }
    }
}
