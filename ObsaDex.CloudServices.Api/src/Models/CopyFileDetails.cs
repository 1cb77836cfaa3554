/*
 * Names an existing stored file to copy, with an assessment option and a multiplexing hint for the
 * copy.
 */
namespace ObsaDex.CloudServices.Api.Models
{
    public class CopyFileDetails
    {
        public string ExistingFileId { get; set; }
        public bool ShouldGenerateAssessment { get; set; }
        public string MultiplexingHint { get; set; }
    }
}
