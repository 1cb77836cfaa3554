/*
 * Static readonly string fields naming access scopes. Because they are readonly fields rather than
 * const, callers in other assemblies read the values at run time, so a changed value reaches them
 * without their being recompiled.
 */
namespace ObsaDex.CloudServices.Api
{
    public static class ApiScopes
    {
        public static readonly string StsDefaultScope = "tsc.default";
        public static readonly string TscProfileTrustedScope = "tsc.profile.trusted";
        public static readonly string TscStorageTrustedScope = "tsc.storage.trusted";
        public static readonly string AssetsModify = "tsc.asset.modify";
        public static readonly string CollectionsModify = "tsc.asset.collection.modify";
        public static readonly string GetStorageUserScope = "tsc.storage.user.get";
        public static readonly string GetSharedStorageScope = "tsc.storage.sharedstorage.get";
    }
}
