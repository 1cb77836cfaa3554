/*
 * Manages asset collections and assets by delegating each call to a collection API or an asset
 * API. Both APIs are built lazily by an API factory. With needsAuth, the constructor builds a
 * client-credential token provider from the config, and the APIs are created with it; otherwise
 * they are created without one. Reads work either way, but creates and deletes call
 * VerifyAuthenticated first and throw AssetClientException when there is no provider. Every public
 * method runs CreateApisIfNeeded before touching an API.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Apis;
using ObsaDex.CloudServices.Api.Apis.AssetService;
using ObsaDex.CloudServices.Api.Models.AssetService;
using ObsaDex.CloudServices.Api.OAuth;

namespace ObsaDex.CloudServices.Api.Clients.AssetService
{
    public class AssetClient : IAssetClient
    {
        private readonly AssetConfig _config;

        /// <summary>
        /// This is null when the client was built with needsAuth false. Whether it is null is the
        /// only authentication check, and it also decides which factory overloads are used.
        /// </summary>
        private IOauth2AccessTokenProvider _accessTokenProvider;
        /// <summary>
        /// Created on first use along with _assetApi, then reused for the rest of the client's
        /// lifetime.
        /// </summary>
        private ICollectionApi _collectionApi;
        private IAssetApi _assetApi;

        private IAssetApiFactory _apiFactory;

        public IAssetApiFactory ApiFactory
        {
            // By default this is an AssetApiFactory pointed at the config's BaseAssetUrl.
            get { return _apiFactory ?? ( _apiFactory = new AssetApiFactory( GetApiConfig() ) ); }
            // Injection works once and only before the getter runs, because CreateApisIfNeeded
            // reads the getter, which fills _apiFactory. Any later set throws
            // InvalidOperationException.
            set
            {
                if( value == null )
                {
                    throw new ArgumentNullException( "value" );
                }

                if( _apiFactory != null )
                {
                    throw new InvalidOperationException();
                }

                _apiFactory = value;
            }
        }

        private ApiConfig GetApiConfig()
        {
            return new ApiConfig(_config.BaseAssetUrl);
        }

        /// <summary>
        /// Authenticate is private and called only here. A client built with needsAuth false
        /// therefore stays unable to create or delete for its whole lifetime.
        /// </summary>
        public AssetClient(AssetConfig config, bool needsAuth = true)
        {
            _config = config;
            if (needsAuth)
            {
                Authenticate();
            }
        }

        #region Synchronous Methods 

        public List<AssetCollection> GetAllCollections()
        {
            CreateApisIfNeeded();
            return _collectionApi.GetAllCollections();
        }

        public void CreateCollection(string name, string title, string description)
        {
            // Authentication is checked before the APIs are built, so an unauthenticated call
            // fails without creating them.
            VerifyAuthenticated();
            CreateApisIfNeeded();

            var request = new CreateCollectionRequest
                {
                    Name = name, Title = title, Description = description
                };

            _collectionApi.CreateCollection(request);
        }

        public void DeleteCollection(string name)
        {
            VerifyAuthenticated();
            CreateApisIfNeeded();

            _collectionApi.DeleteCollection(name);
        }

        public Asset GetAsset(string collectionName, string assetKey)
        {
            CreateApisIfNeeded();
            return _assetApi.GetAsset(collectionName, assetKey);
        }

        public List<Asset> GetAssetsInCollection(string collectionName)
        {
            CreateApisIfNeeded();
            // This overload passes a null filter to the asset API.
            return _assetApi.GetAssetsInCollection(collectionName, null);
        }

        public List<Asset> GetAssetsInCollection(string collectionName, string filter)
        {
            CreateApisIfNeeded();
            return _assetApi.GetAssetsInCollection(collectionName, filter);
        }

        public Asset CreateAsset(string collectionName, string assetName, DateTime startDate, DateTime endDate, string content)
        {
            VerifyAuthenticated();
            CreateApisIfNeeded();

            // IsTextContent is always true here, so this method creates only text assets whose
            // content is the given string.
            var request = new CreateAssetRequest
                {
                    CollectionName = collectionName,
                    Name = assetName,
                    IsTextContent = true,
                    StartDate = startDate,
                    EndDate = endDate,
                    Content = content
                };

            return _assetApi.CreateAsset(request);
        }

        public void DeleteAsset(string collectionName, string assetKey)
        {
            VerifyAuthenticated();
            CreateApisIfNeeded();

            _assetApi.DeleteAsset(collectionName, assetKey);
        }

        #endregion

        #region Asynchronous Methods 

        public Task<List<AssetCollection>> GetAllCollectionsAsync()
        {
            CreateApisIfNeeded();
            return _collectionApi.GetAllCollectionsAsync();
        }

        /// <summary>
        /// VerifyAuthenticated and CreateApisIfNeeded run synchronously, so their exceptions reach
        /// the caller directly instead of being placed in the returned task.
        /// </summary>
        public Task CreateCollectionAsync(string name, string title, string description)
        {
            VerifyAuthenticated();
            CreateApisIfNeeded();
            var request = new CreateCollectionRequest
            {
                Name = name,
                Title = title,
                Description = description
            };
            return _collectionApi.CreateCollectionAsync(request);
        }

        public Task DeleteCollectionAsync(string name)
        {
            VerifyAuthenticated();
            CreateApisIfNeeded();
            return _collectionApi.DeleteCollectionAsync(name);
        }

        #endregion

        /// <summary>
        /// Builds the token provider from the config's client id, secret, STS URL, redirect URI and
        /// scope.
        /// </summary>
        private void Authenticate()
        {
            var accessTokenRequestConfig = GetAccessTokenRequestConfig();
            _accessTokenProvider = new ClientCredentialAccessTokenProvider( accessTokenRequestConfig );
        }

        /// <summary>
        /// Each API is created only while its field is null. The token-provider overload is used
        /// when a provider exists. For example, with needsAuth false, both APIs come from the
        /// parameterless factory methods.
        /// </summary>
        private void CreateApisIfNeeded()
        {
            if (_collectionApi == null)
            {
                if (_accessTokenProvider == null)
                {
                    _collectionApi = ApiFactory.CreateCollectionApi();
                }
                else
                {
                    _collectionApi = ApiFactory.CreateCollectionApi( _accessTokenProvider );
                }
            }

            if (_assetApi == null)
            {
                if (_accessTokenProvider == null)
                {
                    _assetApi = ApiFactory.CreateAssetApi();
                }
                else
                {
                    _assetApi = ApiFactory.CreateAssetApi( _accessTokenProvider );
                }
            }
        }

        private AccessTokenRequestConfig GetAccessTokenRequestConfig()
        {
            var clientId = _config.ClientId;
            var clientSecret = _config.ClientSecret;
            var stsBaseUrl = _config.StsUrl;
            var uri = _config.RedirectUri;
            // The single configured scope becomes a one-element array, so a null Scope yields an
            // array that holds null.
            return new AccessTokenRequestConfig(clientId, clientSecret, stsBaseUrl, uri, new[] { _config.Scope });
        }

        private void VerifyAuthenticated()
        {
            if (_accessTokenProvider == null)
            {
                throw new AssetClientException( "You are not authenticated." );
            }
        }
    }
}
