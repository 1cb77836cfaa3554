/*
 * Holds the versioned OAuth path prefix shared by token and sign-in requests.
 */
namespace ObsaDex.CloudServices.Api.OAuth
{
    internal static class OAuthConstants
    {
        public static readonly string OAuthVersionPath = "/OAuth/2/31/"; 
    }
}
