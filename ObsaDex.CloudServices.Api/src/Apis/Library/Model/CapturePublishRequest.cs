using System.Collections.Generic;

namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    /// <summary>
    /// Stored files to publish as captures, one request a file.
    /// </summary>
    public class CapturePublishRequest
    {
        public List<CapturePublishFileRequest> PublishRequests { get; set; }
    }

    public class CapturePublishFileRequest
    {
        public string ObsaDexFileId { get; set; }
    }
}
