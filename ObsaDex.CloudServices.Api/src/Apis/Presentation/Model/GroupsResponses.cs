using System;

namespace ObsaDex.CloudServices.Api.Apis.Presentation.Model
{
    using System.Collections.Generic;

    /// <summary>
    /// User group information
    /// </summary>
    public class GroupResponse
    {
        /// <summary>
        /// Group Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Name of group
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// List of group members
        /// </summary>
        public List<string> Members { get; set; }

        /// <summary>
        /// List of videos in group
        /// </summary>
        public List<string> Videos { get; set; } 
    }

    /// <summary>
    /// User group member information
    /// </summary>
    public class GroupMember
    {
        /// <summary>
        /// Membership Id (not ObsaDex Id)
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// ObsaDex Id of member
        /// </summary>
        public string ObsaDexId { get; set; }

        /// <summary>
        /// Email address of member
        /// </summary>
        public string EmailAddress { get; set; }

        /// <summary>
        /// Role within group
        /// </summary>
        public string Role { get; set; }
    }

    /// <summary>
    /// Media details
    /// </summary>
    public class MediaDetails
    {
        /// <summary>
        /// ObsaDex Id of the video owner
        /// </summary>
        public string ObsaDexId { get; set; }

        /// <summary>
        /// Legacy property for Id
        /// </summary>
        public string MediaId { get; set; }

        /// <summary>
        /// ObsaDex Id of the video member
        /// </summary>
        public string OriginatorId { get; set; }

        /// <summary>
        /// Media Id
        /// </summary>
        public string Id { get; set; }
        
        /// <summary>
        /// Quiz Id
        /// </summary>
        public string QuizId { get; set; }

        /// <summary>
        /// Date uploaded
        /// </summary>
        public DateTime UploadDateTime { get; set; }

        /// <summary>
        /// Date shared
        /// </summary>
        public DateTime SharedDateTime { get; set; }

        /// <summary>
        /// Date recorded
        /// </summary>
        public DateTime RecordedDateTime { get; set; }

        /// <summary>
        /// Date added to group
        /// </summary>
        public DateTime? AddedToGroupDateTime { get; set; }

        /// <summary>
        /// URL for thumbnail image of video
        /// </summary>
        public string ThumbnailUrl { get; set; }

        /// <summary>
        /// URL for video resource
        /// </summary>
        public string ContentUrl { get; set; }

        /// <summary>
        /// Content type for video as mime-type string
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// Content type for video as a user-friendly description
        /// </summary>
        public string ContentTypeDescription { get; set; }

        /// <summary>
        /// Is this content downloadable
        /// </summary>
        public bool IsDownloadable { get; set; }

        /// <summary>
        /// Was this content copied
        /// </summary>
        public bool WasCopied { get; set; }

        /// <summary>
        /// Video Title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Is the video ready
        /// </summary>
        public bool IsReady { get; set; }

        /// <summary>
        /// Is this content a playlist
        /// </summary>
        public bool IsPlaylist { get; set; }

        /// <summary>
        /// Is this content a video
        /// </summary>
        public bool IsVideo { get; set; }

        /// <summary>
        /// Is this content an image
        /// </summary>
        public bool IsImage { get; set; }

        /// <summary>
        /// Is this content decorated
        /// </summary>
        public bool IsDecorated { get; set; }

        /// <summary>
        /// Is this content quiz-able
        /// </summary>
        public bool IsQuizEditingSupported { get; set; }

        /// <summary>
        /// URL for video content
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Media Id for poster image (thumbnail)
        /// </summary>
        public string PosterId { get; set; }

        /// <summary>
        /// URL for poster image (thumbnail)
        /// </summary>
        public string PosterUrl { get; set; }

        /// <summary>
        /// Media Id for sprite image
        /// </summary>
        public string SpriteId { get; set; }

        /// <summary>
        /// URL for sprite image
        /// </summary>
        public string SpriteUrl { get; set; }

        /// <summary>
        /// Media Id for XMP image
        /// </summary>
        public string XmpId { get; set; }

        /// <summary>
        /// URL for xmp image
        /// </summary>
        public string XmpUrl { get; set; }

        /// <summary>
        /// Privacy setting as string
        /// </summary>
        public string Privacy { get; set; }

        /// <summary>
        /// Hash used for sharing
        /// </summary>
        public string Hash { get; set; }

        /// <summary>
        /// View count for video
        /// </summary>
        public int ViewCount { get; set; }

        /// <summary>
        /// Can this content be deleted
        /// </summary>
        public bool VideoCanBeDeleted { get; set; }

        /// <summary>
        /// Content author
        /// </summary>
        public string Author { get; set; }

        /// <summary>
        /// Content description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Content duration
        /// </summary>
        public string Duration { get; set; }

        /// <summary>
        /// Size of content in bytes
        /// </summary>
        public long SizeInBytes { get; set; }

        /// <summary>
        /// Video frame width
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Video frame height
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Rotation setting for content
        /// </summary>
        public int Rotate { get; set; }

        /// <summary>
        /// Is the content's X-Axis flipped
        /// </summary>
        public bool FlipXAxis { get; set; }

        /// <summary>
        /// URL for the video in YouTube (out of date?)
        /// </summary>
        public string YouTubeUrl { get; set; }

        /// <summary>
        /// Author of the video in YouTube (out of date?)
        /// </summary>
        public string YouTubeAuthor { get; set; }

        /// <summary>
        /// Number of likes (out of date?)
        /// </summary>
        public int NumberOfLikes { get; set; }
    }
}
