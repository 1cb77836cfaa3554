namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    /// <summary>
    /// Work the service does after a call returns; PublishId names the publish it made.
    /// </summary>
    public class Job
    {
        public string Id { get; set; }
        public string State { get; set; }
        public string PublishId { get; set; }
    }
}
