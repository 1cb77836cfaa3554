/*
 * Carries the file, title and privacy setting for a new share.
 */
namespace ObsaDex.CloudServices.Api.Models
{
    public class CreateShareRequest
    {
        public string FileId { get; set; }
        public string Title { get; set; }
        public string Privacy { get; set; }
    }
}
