/*
 * Immutable request objects for listing a user's groups, a group's media and a user's owned
 * videos. Each constructor fixes every value, and the properties have private setters, so nothing
 * changes afterwards.
 */
namespace ObsaDex.CloudServices.Api.Apis.Presentation.Model
{
    /// <summary>
    /// A ObsaDexId of "me" refers to the current user. Take and From are left null when not given,
    /// so no page limit or start point is supplied.
    /// </summary>
    public class GetUserGroupsRequest
    {
        public string ObsaDexId { get; private set; }
        public int? Take { get; private set; }
        public string From { get; private set; }

        public GetUserGroupsRequest(string obsaDexId = "me", int? take = null, string from = null)
        {
            ObsaDexId = obsaDexId;
            Take = take;
            From = from;
        }
    }

    public class GetGroupMediaRequest
    {
        public string Id { get; private set; }
        public int? Take { get; private set; }
        public string From { get; private set; }
        public bool? IsDownloadable { get; private set; }

        /// <summary>
        /// Unlike the other two requests, the group id has no default and must be supplied.
        /// </summary>
        public GetGroupMediaRequest(string id, int? take = null, string from = null, bool? isDownloadable = null)
        {
            Id = id;
            Take = take;
            From = from;
            IsDownloadable = isDownloadable;
        }
    }

    public class GetOwnedVideosRequest
    {
        public string ObsaDexId { get; private set; }
        public int? Take { get; private set; }
        public string From { get; private set; }
        public bool? IsDownloadable { get; private set; }

        /// <summary>
        /// Defaults to the current user through "me", like GetUserGroupsRequest. IsDownloadable
        /// stays null when not given, as Take and From do.
        /// </summary>
        public GetOwnedVideosRequest(string obsaDexId = "me", int? take = null, string from = null, bool? isDownloadable = null)
        {
            ObsaDexId = obsaDexId;
            Take = take;
            From = from;
            IsDownloadable = isDownloadable;
        }
    }
}
