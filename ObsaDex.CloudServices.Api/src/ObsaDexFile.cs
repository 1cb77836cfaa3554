namespace ObsaDex.CloudServices.Api
{
    /// <summary>
    /// A file in cloud storage: its id and the URL its content is read from.
    /// </summary>
    public class ObsaDexFile
    {
        public string Id { get; set; }
        public string ContentUrl { get; set; }
    }
}
