/*
 * A publish summary plus its destination's id, as GetPublishDetail returns it.
 */
namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    public class PublishDetail : PublishSummary
    {
        public string DestinationId { get; set; }
    }
}
