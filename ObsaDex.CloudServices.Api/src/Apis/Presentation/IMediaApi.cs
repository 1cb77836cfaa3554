/*
 * Declares two client contracts: posting a MediaInfo's metadata, and fetching named entitlements
 * as a string map, each with blocking and task-based forms.
 */
using ObsaDex.CloudServices.Api.Apis.Presentation.Model;
using ObsaDex.CloudServices.Api.Models;

namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    using System.Threading.Tasks;

    public interface IMediaApi
    {
        void PostMedia(MediaInfo mediaInfo);
        Task PostMediaAsync(MediaInfo mediaInfo);
    }

    public interface IEntitlementsApi
    {
        System.Collections.Generic.IDictionary<string, string> GetEntitlements(string[] whichEntitlements);
        Task<System.Collections.Generic.IDictionary<string, string>> GetEntitlementsAsync(string[] whichEntitlements);
    }
}
