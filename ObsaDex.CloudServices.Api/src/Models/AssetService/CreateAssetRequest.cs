/*
 * Carries the fields for creating an asset in a named collection, including the start and end
 * dates that bound when it is valid.
 */
using System;

namespace ObsaDex.CloudServices.Api.Models.AssetService
{
    public class CreateAssetRequest
    {
        public string CollectionName { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
        public bool IsTextContent { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
