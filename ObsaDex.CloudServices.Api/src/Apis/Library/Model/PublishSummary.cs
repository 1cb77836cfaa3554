using System;

namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    /// <summary>
    /// A file put in a destination; a folder publish holds other publishes.
    /// </summary>
    public class PublishSummary
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public string FileId { get; set; }
        public DateTime Date { get; set; }
        public bool IsFolder { get; set; }
    }
}
