using System.Collections.Generic;

namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    /// <summary>
    /// One job for each publish request.
    /// </summary>
    public class CapturePublishResponse
    {
        public List<Job> Jobs { get; set; }
    }
}
