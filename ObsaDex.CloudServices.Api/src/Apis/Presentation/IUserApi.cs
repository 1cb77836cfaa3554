/*
 * Declares reads about the user: the profile, in blocking or Task form, plus Task-only lists of
 * owned videos and groups, each taking its own request object.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Apis.Presentation.Model;

namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    public interface IUserApi
    {
        PresentProfile GetProfile();
        Task<PresentProfile> GetProfileAsync();
        Task<List<MediaDetails>> GetOwnedVideosAsync(GetOwnedVideosRequest getOwnedVideosRequest);
        Task<List<GroupResponse>> GetGroupsAsync(GetUserGroupsRequest getUserGroupsRequest);
    }
}
