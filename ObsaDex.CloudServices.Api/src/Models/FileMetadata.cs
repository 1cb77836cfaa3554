using System;

namespace ObsaDex.CloudServices.Api.Models
{
    /// <summary>
    /// What the storage service holds about a file.
    /// </summary>
    public class FileMetadata
    {
        public string FileId { get; set; }
        public string FileName { get; set; }
        public string FileOwner { get; set; }
        public string ParentId { get; set; }
        public Uri ContentUri { get; set; }
        public bool IsComplete { get; set; }
    }
}
