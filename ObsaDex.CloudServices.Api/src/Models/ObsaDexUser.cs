namespace ObsaDex.CloudServices.Api.Models
{
    /// <summary>
    /// A user's account details, read from the user's default profile.
    /// </summary>
    public class ObsaDexUser
    {
        public string ObsaDexId { get; set; }
        public string DisplayName { get; set; }
        public string EmailAddress { get; set; }
        public bool IsActivated { get; set; }
    }
}
