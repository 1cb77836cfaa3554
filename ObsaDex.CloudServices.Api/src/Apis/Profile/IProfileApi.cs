/*
 * Declares reading a named profile of a given user, blocking or as a Task.
 */
using System.Threading.Tasks;

namespace ObsaDex.CloudServices.Api.Apis.Profile
{
    public interface IProfileApi
    {
        UserProfile GetProfile(string obsaDexId, string profileName);
        Task<UserProfile> GetProfileAsync(string obsaDexId, string profileName);
    }
}
