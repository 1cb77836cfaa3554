/*
 * Holds what a presentation client needs: the presentation and storage base URLs, a redirect URI,
 * and the client id, secret and token-service URL passed to BaseClientConfig.
 */
using System;
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.Clients.Presentation
{
    /// <summary>
    /// The presentation and storage URLs and the client credentials a presentation client uses.
    /// </summary>
    public class PresentationConfig : BaseClientConfig
    {
        public string BasePresentUrl { get; private set; }
        public string BaseStorageUrl { get; private set; }
        public Uri RedirectUri { get; private set; }
        /// <summary>
        /// The constructor leaves this null. Unlike the other settings it has a public setter, so a
        /// hint can be set afterwards.
        /// </summary>
        public IMultiplexingHint MultiplexingHint { get; set; }

        public PresentationConfig(string basePresentUrl, string baseStorageUrl, string clientId, string clientSecret, Uri redirectUri, string stsUrl)
            : base(clientId, clientSecret, stsUrl)
        {
            BasePresentUrl = basePresentUrl;
            BaseStorageUrl = baseStorageUrl;
            RedirectUri = redirectUri;
        }
    }
}
