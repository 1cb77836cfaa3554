/*
 * Holds the settings for a new upload named by destination and publish ids, with content type,
 * multiplexing hint and assessment flag.
 */
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.Models
{
    public class NewUploadFromDestinationAndPublishDetails
    {
        public string DestinationId { get; set; }
        public string PublishId { get; set; }
        public string ContentType { get; set; }
        public IMultiplexingHint MultiplexingHint { get; set; }
        public bool ShouldGenerateAssessment { get; set; }
    }
}
