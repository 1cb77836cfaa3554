using System;
using System.Collections.Generic;

namespace ObsaDex.CloudServices.Api.Models
{
    /// <summary>
    /// Details of a stored video, posted to the presentation service by its video id.
    /// </summary>
    public class MediaInfo
    {
        public string VideoId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public bool IsReview { get; set; }
        public DateTime? DateRecorded { get; set; }
        public List<string> Tags { get; set; }
        public string XmpId { get; set; }
        public string PosterId { get; set; }
        public string SpriteId { get; set; }
    }
}
