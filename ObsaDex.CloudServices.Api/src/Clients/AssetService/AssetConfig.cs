/*
 * Settings for AssetClient: the asset service base URL plus the client-credential values, redirect
 * URI and scope used to build its token provider.
 */
using System;

namespace ObsaDex.CloudServices.Api.Clients.AssetService
{
    public class AssetConfig : BaseClientConfig
    {
        public Uri RedirectUri { get; private set; }
        public string BaseAssetUrl { get; private set; }
        public string Scope { get; private set; }

        /// <summary>
        /// Chains to the five-argument constructor, which sets BaseAssetUrl to
        /// ApiUrls.AssetBaseUrl, then overwrites it with the given URL.
        /// </summary>
        public AssetConfig(string baseAssetUrl, string clientId, string clientSecret, Uri redirectUri, string stsUrl, string scope) : this(clientId, clientSecret, redirectUri, stsUrl, scope)
        {
            BaseAssetUrl = baseAssetUrl;
        }

        public AssetConfig( string clientId, string clientSecret, Uri redirectUri, string stsUrl, string scope)
            : base(clientId, clientSecret, stsUrl)
        {
            BaseAssetUrl = ApiUrls.AssetBaseUrl;
            RedirectUri = redirectUri;
            Scope = scope;
        }

        /// <summary>
        /// A URL-only config leaves the client id, secret, STS URL, redirect URI and scope all
        /// null.
        /// </summary>
        public AssetConfig(string baseAssetUrl)
            : this( null, null, null, null, null )
        {
            this.BaseAssetUrl = baseAssetUrl;
        }

        public AssetConfig()
            : this(null, null, null, null, null)
        {
            this.BaseAssetUrl = ApiUrls.AssetBaseUrl;
        }
    }
}
