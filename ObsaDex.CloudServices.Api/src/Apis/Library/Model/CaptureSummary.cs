using System;

namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    /// <summary>
    /// A capture in a user's library, as it is listed.
    /// </summary>
    public class CaptureSummary
    {
        public string PublishId { get; set; }
        public string Title { get; set; }
        public string FileId { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
