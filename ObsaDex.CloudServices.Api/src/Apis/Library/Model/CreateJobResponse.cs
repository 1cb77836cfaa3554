/*
 * Carries the id of the job that PutFileInDestination starts on a 202.
 */
namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    public class CreateJobResponse
    {
        public string JobId { get; set; }
    }
}
