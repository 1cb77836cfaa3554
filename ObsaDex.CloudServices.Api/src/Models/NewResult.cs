namespace ObsaDex.CloudServices.Api.Models
{
    /// <summary>
    /// The storage service's answer to a new file: its id and content URL.
    /// </summary>
    public class NewResult
    {
        public string FileId { get; set; }
        public string FileUri { get; set; }
    }
}
