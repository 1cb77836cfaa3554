using System;

namespace ObsaDex.CloudServices.Api.Models.AssetService
{
    /// <summary>
    /// A named item of content in a collection, valid between its start and end dates.
    /// </summary>
    public class Asset
    {
        public string CollectionName { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
        public bool IsTextContent { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
