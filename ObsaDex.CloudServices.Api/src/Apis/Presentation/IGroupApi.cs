/*
 * Declares group calls, offered only as Tasks. They list a group's members, fetch media described
 * by a request, add or remove media by hash, and add a member by email and role.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Apis.Presentation.Model;

namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    public interface IGroupApi
    {
        Task<List<GroupMember>> GetGroupMembersAsync(string groupId);
        Task<List<MediaDetails>> GetMediaAsync(GetGroupMediaRequest getGroupMediaRequest);
        Task AddMediaToGroupAsync(string hash, string groupId);
        Task RemoveMediaFromGroupAsync(string hash, string groupId);
        Task AddMemberToGroupAsync(string memberEmail, string role, string groupId);
    }
}
