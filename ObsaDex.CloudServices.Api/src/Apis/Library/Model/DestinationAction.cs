/*
 * Actions a destination can support, as held in Destination.SupportedActions.
 */
namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    public enum DestinationAction
    {
        Upload,
        Browse,
        Download
    }
}
