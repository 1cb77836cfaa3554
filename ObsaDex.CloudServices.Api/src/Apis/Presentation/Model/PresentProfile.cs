namespace ObsaDex.CloudServices.Api.Apis.Presentation.Model
{
    /// <summary>
    /// The signed-in user as the presentation service knows it.
    /// </summary>
    public class PresentProfile
    {
        public string Email { get; set; }
        public string ObsaDexId { get; set; }
    }
}
