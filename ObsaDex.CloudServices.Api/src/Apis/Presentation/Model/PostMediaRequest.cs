/*
 * Defines the body's fields. Location and recording date are nullable and can be left unset, while
 * IsReview always carries a value. The XMP, poster and sprite parts are given as file id strings.
 */
using System;
using System.Collections.Generic;

namespace ObsaDex.CloudServices.Api.Apis.Presentation.Model
{
    /// <summary>
    /// The body posted for a video's media information.
    /// </summary>
    public class PostMediaRequest
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public bool IsReview { get; set; }
        public DateTime? DateRecorded { get; set; }
        public List<string> Tags { get; set; }
        public string XmpFileId { get; set; }
        public string PosterFileId { get; set; }
        public string SpriteFileId { get; set; }
    }
}
