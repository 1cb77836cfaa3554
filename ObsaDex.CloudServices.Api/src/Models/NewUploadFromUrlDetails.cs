/*
 * Holds the settings for a new upload taken from a file URL, with name, content type, multiplexing
 * hint and assessment flag.
 */
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.Models
{
    public class NewUploadFromUrlDetails
    {
        public string FileUrl { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public IMultiplexingHint MultiplexingHint { get; set; }
        public bool ShouldGenerateAssessment { get; set; }
    }
}
