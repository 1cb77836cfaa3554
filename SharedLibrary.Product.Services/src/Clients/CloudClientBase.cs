/*
 * Gives the derived clients one token provider, chosen at construction and shared by the APIs they
 * create. ApiConfig and the sign-in and ping helpers build fresh API objects on each call. An
 * upload makes a new StorageClient, forwards its progress and completion events through this
 * object's events, and streams the local file. The stream is disposed whatever way the upload task
 * ends.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api;
using ObsaDex.CloudServices.Api.Apis;
using ObsaDex.CloudServices.Api.Apis.Presentation;
using ObsaDex.CloudServices.Api.Clients.Upload;
using ObsaDex.CloudServices.Api.OAuth;
using SharedLibrary.Product.Services.Configuration;

namespace SharedLibrary.Product.Services.Clients
{
    /// <summary>
    /// What the services layer's clients share: a token provider made from the server
    /// configuration (the password grant when it has a user name, else the client's own
    /// credentials), uploads to its storage with their events, sign-in tokens, and a ping.
    /// </summary>
    public abstract class CloudClientBase
    {
        protected readonly IServerConfiguration _serverConfiguration;
        /// <summary>
        /// Chosen once in the constructor and passed to every API and storage client made here and
        /// in the derived clients.
        /// </summary>
        protected readonly IOauth2AccessTokenProvider _accessTokenProvider;

        protected CloudClientBase(IServerConfiguration serverConfiguration)
        {
            _serverConfiguration = serverConfiguration;
            // A blank scope gives an empty list rather than one empty entry, so the client
            // credential provider then sends no scope parameter.
            var scopes = string.IsNullOrWhiteSpace(serverConfiguration.Scope) ? new string[0] : new[] { serverConfiguration.Scope };
            // A blank redirect URL becomes null. A non-blank one that is not an absolute URI makes
            // new Uri throw, and construction fails.
            var redirectUri = string.IsNullOrWhiteSpace(serverConfiguration.RedirectUrl) ? null : new Uri(serverConfiguration.RedirectUrl);
            var config = new AccessTokenRequestConfig(serverConfiguration.ClientId, serverConfiguration.ClientSecret, serverConfiguration.StsBaseUrl, redirectUri, scopes);
            // A blank user name selects the client credential grant, with no user id; the password
            // is read only in the other branch.
            _accessTokenProvider = string.IsNullOrWhiteSpace(serverConfiguration.Username)
                ? (IOauth2AccessTokenProvider)new ClientCredentialAccessTokenProvider(config)
                : new ResourceOwnerPasswordCredentialAccessTokenProvider(config, serverConfiguration.Username, serverConfiguration.Password);
        }

        public event EventHandler<UploadProgressEventArgs> OnStorageUploadProgressChanged;

        public event EventHandler<UploadCompletedEventArgs> OnStorageUploadCompleted;

        protected ApiConfig ApiConfig
        {
            // A new ApiConfig on every read, made from the configuration's ApiBaseUrl at that
            // moment.
            get { return new ApiConfig(_serverConfiguration.ApiBaseUrl); }
        }

        public string GetApiBaseUrl()
        {
            return _serverConfiguration.ApiBaseUrl;
        }

        public string GetSignInToken()
        {
            // TrimEnd removes every trailing slash, so a base URL ending in "/" is passed without
            // it. The token is fetched synchronously.
            return new SignInTokenApi(_accessTokenProvider, _serverConfiguration.StsBaseUrl.TrimEnd('/')).GetSignInToken().Token;
        }

        /// <summary>
        /// True when the server answers with its instance information.
        /// </summary>
        public bool PingServer()
        {
            // Only PresentApiException counts as no answer; any other exception reaches the
            // caller.
            try
            {
                new InstanceApi(ApiConfig).GetServerInformation();
                return true;
            }
            catch (PresentApiException)
            {
                return false;
            }
        }

        public Task<ObsaDexFile> UploadFileToStorageAsync(string fileToExport, string desiredFileName)
        {
            return UploadFileToStorageAsync(fileToExport, desiredFileName, false);
        }

        public Task<ObsaDexFile> UploadFileToStorageAsync(string fileToExport, string desiredFileName, bool deleteLocalFileOnComplete)
        {
            return UploadFileToStorageAsync(fileToExport, desiredFileName, deleteLocalFileOnComplete, CancellationToken.None);
        }

        /// <summary>
        /// Uploads the local file under the desired name; the local file is deleted only after a
        /// successful upload, and only when asked.
        /// </summary>
        public Task<ObsaDexFile> UploadFileToStorageAsync(string fileToExport, string desiredFileName, bool deleteLocalFileOnComplete, CancellationToken cancellationToken)
        {
            // A new storage client for each upload, so the handlers below are attached for this
            // upload only.
            var storageClient = new StorageClient(_accessTokenProvider, _serverConfiguration.StorageBaseUrl);
            // Re-raised with this client as sender, so subscribers see the client rather than the
            // storage client; ?. skips raising when nobody subscribed.
            storageClient.UploadProgressChanged += (sender, e) => OnStorageUploadProgressChanged?.Invoke(this, e);
            storageClient.UploadCompleted += (sender, e) => OnStorageUploadCompleted?.Invoke(this, e);

            // Opened before the upload starts, so a missing file throws here, synchronously,
            // instead of faulting the returned task.
            var stream = File.OpenRead(fileToExport);
            // ContinueWith without options runs on success, fault and cancellation alike.
            // Returning the upload task and unwrapping passes its result, fault or cancellation on
            // unchanged.
            return storageClient.UploadAsync(stream, desiredFileName, cancellationToken).ContinueWith(upload =>
            {
                // Dispose comes before the delete below: File.OpenRead shares the file only for
                // reading, so deleting while it is open can fail on Windows.
                stream.Dispose();
                if (deleteLocalFileOnComplete && upload.Status == TaskStatus.RanToCompletion)
                {
                    File.Delete(fileToExport);
                }
                return upload;
            }).Unwrap();
        }
    }
}
