/*
 * Carries the fields sent to create an assessment for stored media, including share and embed
 * URLs.
 */
namespace ObsaDex.CloudServices.Api.Apis.Assessment {
    public class CreateAssessmentRequest {
        public string StorageMediaId { get; set; }
        public string Title { get; set; }
        public string Email { get; set; }
        public bool GatherViewersIdentity { get; set; }
        public string ShareUrl { get; set; }
        public string EmbedUrl { get; set; }
    }
}
