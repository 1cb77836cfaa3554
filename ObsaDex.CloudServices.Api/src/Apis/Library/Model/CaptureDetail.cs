using System;

namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    /// <summary>
    /// A capture with the URL its content is read from.
    /// </summary>
    public class CaptureDetail : CaptureSummary
    {
        public string ContentUrl { get; set; }
        public DateTime DateModified { get; set; }
    }
}
