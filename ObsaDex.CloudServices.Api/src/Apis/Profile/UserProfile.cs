using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ObsaDex.CloudServices.Api.Apis.Profile
{
    /// <summary>
    /// One named profile of a user: its values by key. Private keys are left out for a caller that
    /// may not read them.
    /// </summary>
    public class UserProfile
    {
        public static readonly string DefaultProfileName = "default";

        public static class DefaultKeys
        {
            public const string Email = "Email";
            public const string DisplayName = "DisplayName";
            public const string IsActivated = "IsActivated";
        }

        public string Name { get; set; }
        public Dictionary<string, JToken> Data { get; set; }
    }

    public static class ProfileValueExtensions
    {
        public static T AsType<T>(this JToken value)
        {
            return value.ToObject<T>();
        }
    }
}
