/*
 * Plain data holder for a share's file id, hash, URL, title and privacy string, marked as a data
 * contract.
 */
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    [DataContract]
    public class ShareResponse
    {
        public string FileId { get; set; }
        public string Hash { get; set; }
        public string Url { get; set; }
        public string Title { get; set; }
        public string Privacy { get; set; }
    }
}
