namespace ObsaDex.CloudServices.Api.Apis.AssetService {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using global::RestSharp;

    using ObsaDex.CloudServices.Api.Apis.Exceptions;
    using ObsaDex.CloudServices.Api.Models.AssetService;
    using ObsaDex.CloudServices.Api.OAuth;
    using ObsaDex.CloudServices.Sdk.Common;
    using ObsaDex.CloudServices.Sdk.Common.RestSharp;

    /// <summary>
    /// REST client for the asset service under "api/v2". Each operation has a blocking form and a
    /// task-based form, and both map HTTP status codes to the same exceptions.
    /// </summary>
    public class AssetApi : BaseApi, IAssetApi {
        #region Constructors and Destructors

        /// <summary>
        /// Authenticated client that gets its OAuth2 tokens from the provider.
        /// </summary>
        public AssetApi(IOauth2AccessTokenProvider tokenProvider, ApiConfig config)
            : base(tokenProvider, config, "api/v2", true) {}

        /// <summary>
        /// Client without a token provider, so requests go out unauthenticated.
        /// </summary>
        public AssetApi(ApiConfig config)
            : base(null, config, "api/v2", false) {}

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Gets an <see cref="Asset" /> from a collection
        /// </summary>
        /// <param name="collectionName">The name of the collection in which the asset is stored</param>
        /// <param name="assetKey">The name of the key that identifies the asset</param>
        /// <returns>The <see cref="Asset" /></returns>
        /// <exception cref="ResourceDoesNotExistException">If asset cannot be found</exception>
        public Asset GetAsset(string collectionName, string assetKey) {
            // Arguments are checked before any request is built, so bad input fails without a
            // network call.
            if (string.IsNullOrWhiteSpace(collectionName)) {
                throw new ArgumentException("The collection name cannot be null or empty", "collectionName");
            }

            if (string.IsNullOrWhiteSpace(assetKey)) {
                throw new ArgumentException("The asset key cannot be null or empty", "assetKey");
            }

            // Both values go into the path as given. The caller must ensure they contain no path
            // or query characters.
            var request = new RestRequest {
                                              Resource = string.Format("assets/{0}/{1}", collectionName, assetKey),
                                              Method = Method.GET,
                                              RequestFormat = DataFormat.Json,
                                              JsonSerializer = new RestSharpDataContractJsonSerializer()
                                          };

            request.AddHeader("Accept", "application/json");

            var response = RestClient.Execute<Asset>(request);

            // Only 200 counts as success. Any other status, including other 2xx codes, becomes
            // UnexpectedServerResponseException.
            switch (response.StatusCode) {
                case System.Net.HttpStatusCode.NotFound:
                    throw new ResourceDoesNotExistException(response.ToErrorString());

                case System.Net.HttpStatusCode.OK:
                    return response.Data;

                default:
                    throw new UnexpectedServerResponseException(response.ToErrorString());
            }
        }

        /// <summary>
        /// Asynchronously gets an <see cref="Asset" /> from a collection
        /// </summary>
        /// <param name="collectionName">The name of the collection in which the asset is stored</param>
        /// <param name="assetKey">The name of the key that identifies the asset</param>
        /// <returns>The <see cref="Task{TResult}" /></returns>
        /// <exception cref="ResourceDoesNotExistException">If asset cannot be found</exception>
        public Task<Asset> GetAssetAsync(string collectionName, string assetKey) {
            // These checks throw synchronously, before a task exists, not through the returned
            // task.
            if (string.IsNullOrWhiteSpace(collectionName)) {
                throw new ArgumentException("The collection name cannot be null or empty", "collectionName");
            }

            if (string.IsNullOrWhiteSpace(assetKey)) {
                throw new ArgumentException("The asset key cannot be null or empty", "assetKey");
            }

            var request = new RestRequest {
                                              Resource = string.Format("assets/{0}/{1}", collectionName, assetKey),
                                              Method = Method.GET,
                                              RequestFormat = DataFormat.Json,
                                              JsonSerializer = new RestSharpDataContractJsonSerializer()
                                          };

            request.AddHeader("Accept", "application/json");

            // The status mapping runs in the continuation, so its exceptions surface through the
            // returned task.
            var responseTask = RestClient.ExecuteTaskAsync<Asset>(request);

            return
                responseTask.ContinueAndPropagateExceptions(
                    response => {
                        switch (response.StatusCode) {
                            case System.Net.HttpStatusCode.NotFound:
                                throw new ResourceDoesNotExistException(response.ToErrorString());

                            case System.Net.HttpStatusCode.OK:
                                return response.Data;

                            default:
                                throw new UnexpectedServerResponseException(response.ToErrorString());
                        }
                    });
        }

        /// <summary>
        /// Gets a list of <see cref="Asset" />s stored in a collection.
        /// </summary>
        /// <param name="collectionName">The name of the collection to be queried</param>
        /// <param name="filter">An OData style filter giving back a subset of items in the collection</param>
        /// <returns>List of <see cref="Asset" />s</returns>
        /// <exception cref="ArgumentException">Collection name cannot be null or empty</exception>
        /// <exception cref="ResourceDoesNotExistException">Collection cannot be found</exception>
        /// <exception cref="UnexpectedServerResponseException">Asset service returned an unexpected response</exception>
        public List<Asset> GetAssetsInCollection(string collectionName, string filter = null) {
            if (string.IsNullOrWhiteSpace(collectionName)) {
                throw new ArgumentException("The collection name cannot be null or empty", "collectionName");
            }

            var resource = string.Format("assets/{0}", collectionName);

            if (!string.IsNullOrWhiteSpace(filter)) {
                // The filter is appended to the resource as it is, without URL encoding, so the
                // caller must escape reserved characters.
                resource = string.Format("{0}?filter={1}", resource, filter);
            }

            var request = new RestRequest {
                                              Resource = resource,
                                              Method = Method.GET,
                                              RequestFormat = DataFormat.Json,
                                              JsonSerializer = new RestSharpDataContractJsonSerializer()
                                          };

            request.AddHeader("Accept", "application/json");

            var response = RestClient.Execute<List<Asset>>(request);

            // A 404 means the collection is missing. An empty collection should come back as 200
            // with an empty list.
            switch (response.StatusCode) {
                case System.Net.HttpStatusCode.OK:
                    return response.Data;

                case System.Net.HttpStatusCode.NotFound:
                    throw new ResourceDoesNotExistException(response.ToErrorString());

                default:
                    throw new UnexpectedServerResponseException(response.ToErrorString());
            }
        }

        /// <summary>
        /// Asynchronously gets a list of <see cref="Asset" />s stored in a collection.
        /// </summary>
        /// <param name="collectionName">The name of the collection to be queried</param>
        /// <param name="filter">An OData style filter giving back a subset of items in the collection</param>
        /// <returns>The <see cref="Task{TResult}" /></returns>
        /// <exception cref="ArgumentException">Collection name cannot be null or empty</exception>
        /// <exception cref="ResourceDoesNotExistException">Collection cannot be found</exception>
        /// <exception cref="UnexpectedServerResponseException">Asset service returned an unexpected response</exception>
        public Task<List<Asset>> GetAssetsInCollectionAsync(string collectionName, string filter = null) {
            // These throw synchronously, the same way as in GetAssetAsync.
            if (string.IsNullOrWhiteSpace(collectionName)) {
                throw new ArgumentException("The collection name cannot be null or empty", "collectionName");
            }

            var resource = string.Format("assets/{0}", collectionName);

            if (!string.IsNullOrWhiteSpace(filter)) {
                // The filter is not encoded here either.
                resource = string.Format("{0}?filter={1}", resource, filter);
            }

            var request = new RestRequest {
                                              Resource = resource,
                                              Method = Method.GET,
                                              RequestFormat = DataFormat.Json,
                                              JsonSerializer = new RestSharpDataContractJsonSerializer()
                                          };

            request.AddHeader("Accept", "application/json");

            var responseTask = RestClient.ExecuteTaskAsync<List<Asset>>(request);

            return
                responseTask.ContinueAndPropagateExceptions(
                    response => {
                        switch (response.StatusCode) {
                            case System.Net.HttpStatusCode.OK:
                                return response.Data;

                            case System.Net.HttpStatusCode.NotFound:
                                throw new ResourceDoesNotExistException(response.ToErrorString());

                            default:
                                throw new UnexpectedServerResponseException(response.ToErrorString());
                        }
                    });
        }

        /// <summary>
        /// Creates a new <see cref="Asset" /> in a collection
        /// </summary>
        /// <param name="createRequest">Details of the request</param>
        /// <returns>The new <see cref="Asset" /></returns>
        /// <exception cref="ArgumentException">When parameters have not been set correctly</exception>
        /// <exception cref="ResourceDoesNotExistException">Collection cannot be found</exception>
        /// <exception cref="UnauthorizedException">The current credentials do not allow access to the collection</exception>
        /// <exception cref="ResourceAlreadyExistsException">An asset already exists with the key and collection name</exception>
        /// <exception cref="UnexpectedServerResponseException">Asset service returned an unexpected response</exception>
        public Asset CreateAsset(CreateAssetRequest createRequest) {
            // The request object itself is not null-checked, so a null request throws
            // NullReferenceException here.
            if (string.IsNullOrWhiteSpace(createRequest.CollectionName)) {
                throw new ArgumentException("The collection name cannot be null or empty");
            }

            // Collection names are rejected client-side if they have any upper-case character, by
            // the Unicode rule of char.IsUpper.
            if (createRequest.CollectionName.Any(char.IsUpper)) {
                throw new ArgumentException("The collection name must contain only lower-case characters");
            }

            if (string.IsNullOrWhiteSpace(createRequest.Name)) {
                throw new ArgumentException("The asset name cannot be null or empty");
            }

            if (string.IsNullOrWhiteSpace(createRequest.Content)) {
                throw new ArgumentException("The asset content cannot be null or empty");
            }

            var request = new RestRequest {
                                              Resource = "assets",
                                              Method = Method.POST,
                                              RequestFormat = DataFormat.Json,
                                              JsonSerializer = new RestSharpDataContractJsonSerializer()
                                          };

            request.AddHeader("Accept", "application/json");
            // The body is written with the data contract JSON serializer set on the request above,
            // so CreateAssetRequest must serialize with it.
            request.AddBody(createRequest);

            var response = RestClient.Execute<Asset>(request);

            // A 409 means an asset with this collection and name already exists. Only 200 counts
            // as created, so a 201 would fall through to the default case.
            switch (response.StatusCode) {
                case System.Net.HttpStatusCode.Unauthorized:
                    throw new Errors.UnauthorizedException(response.ToErrorString());
                case System.Net.HttpStatusCode.NotFound:
                    throw new ResourceDoesNotExistException(response.ToErrorString());
                case System.Net.HttpStatusCode.Conflict:
                    throw new ResourceAlreadyExistsException(response.ToErrorString());
                case System.Net.HttpStatusCode.OK:
                    return response.Data;
                default:
                    throw new UnexpectedServerResponseException(response.ToErrorString());
            }
        }

        /// <summary>
        /// Asynchronously creates a new <see cref="Asset" /> in a collection
        /// </summary>
        /// <param name="createRequest">Details of the request</param>
        /// <returns>The <see cref="Task{TResult}" /> representing the asynchronous operation</returns>
        /// <exception cref="ArgumentException">When parameters have not been set correctly</exception>
        /// <exception cref="ResourceDoesNotExistException">Collection cannot be found</exception>
        /// <exception cref="UnauthorizedException">The current credentials do not allow access to the collection</exception>
        /// <exception cref="ResourceAlreadyExistsException">An asset already exists with the key and collection name</exception>
        /// <exception cref="UnexpectedServerResponseException">Asset service returned an unexpected response</exception>
        public Task<Asset> CreateAssetAsync(CreateAssetRequest createRequest) {
            // Validation matches CreateAsset and throws before a task is created.
            if (string.IsNullOrWhiteSpace(createRequest.CollectionName)) {
                throw new ArgumentException("The collection name cannot be null or empty");
            }

            if (createRequest.CollectionName.Any(char.IsUpper)) {
                throw new ArgumentException("The collection name must contain only lower-case characters");
            }

            if (string.IsNullOrWhiteSpace(createRequest.Name)) {
                throw new ArgumentException("The asset name cannot be null or empty");
            }

            if (string.IsNullOrWhiteSpace(createRequest.Content)) {
                throw new ArgumentException("The asset content cannot be null or empty");
            }

            var request = new RestRequest {
                                              Resource = "assets",
                                              Method = Method.POST,
                                              RequestFormat = DataFormat.Json,
                                              JsonSerializer = new RestSharpDataContractJsonSerializer()
                                          };

            request.AddHeader("Accept", "application/json");
            request.AddBody(createRequest);

            var responseTask = RestClient.ExecuteTaskAsync<Asset>(request);

            return
                responseTask.ContinueAndPropagateExceptions(
                    response => {
                        switch (response.StatusCode) {
                            case System.Net.HttpStatusCode.Unauthorized:
                                throw new Errors.UnauthorizedException(response.ToErrorString());

                            case System.Net.HttpStatusCode.NotFound:
                                throw new ResourceDoesNotExistException(response.ToErrorString());

                            case System.Net.HttpStatusCode.Conflict:
                                throw new ResourceAlreadyExistsException(response.ToErrorString());

                            case System.Net.HttpStatusCode.OK:
                                return response.Data;

                            default:
                                throw new UnexpectedServerResponseException(response.ToErrorString());
                        }
                    });
        }

        /// <summary>
        /// Deletes an <see cref="Asset" /> from a collection
        /// </summary>
        /// <param name="collectionName">The name of the collection in which the asset is stored</param>
        /// <param name="assetKey">The name of the key that identifies the asset</param>
        /// <exception cref="ArgumentException">When parameters have not been set correctly</exception>
        /// <exception cref="ResourceDoesNotExistException">Collection or asset cannot be found</exception>
        /// <exception cref="UnauthorizedException">The current credentials do not allow access to the collection</exception>
        /// <exception cref="UnexpectedServerResponseException">Asset service returned an unexpected response</exception>
        public void DeleteAsset(string collectionName, string assetKey) {
            if (string.IsNullOrWhiteSpace(collectionName)) {
                throw new ArgumentException("The collection name cannot be null or empty", "collectionName");
            }

            if (string.IsNullOrWhiteSpace(assetKey)) {
                throw new ArgumentException("The asset key cannot be null or empty", "assetKey");
            }

            var request = new RestRequest {
                                              Resource = string.Format("assets/{0}/{1}", collectionName, assetKey),
                                              Method = Method.DELETE,
                                              RequestFormat = DataFormat.Json,
                                              JsonSerializer = new RestSharpDataContractJsonSerializer()
                                          };

            request.AddHeader("Accept", "application/json");

            // The untyped Execute is used because a delete returns no body to deserialize.
            var response = RestClient.Execute(request);

            switch (response.StatusCode) {
                case System.Net.HttpStatusCode.Unauthorized:
                    throw new Errors.UnauthorizedException(response.ToErrorString());

                case System.Net.HttpStatusCode.NotFound:
                    throw new ResourceDoesNotExistException(response.ToErrorString());

                // Only 200 counts as success, so a 204 No Content throws
                // UnexpectedServerResponseException.
                case System.Net.HttpStatusCode.OK:
                    return;

                default:
                    throw new UnexpectedServerResponseException(response.ToErrorString());
            }
        }

        /// <summary>
        /// Asynchronously deletes an <see cref="Asset" /> from a collection
        /// </summary>
        /// <param name="collectionName">The name of the collection in which the asset is stored</param>
        /// <param name="assetKey">The name of the key that identifies the asset</param>
        /// <returns>The <see cref="Task" /> representing the asynchronous operation</returns>
        /// <exception cref="ArgumentException">When parameters have not been set correctly</exception>
        /// <exception cref="ResourceDoesNotExistException">Collection or asset cannot be found</exception>
        /// <exception cref="UnauthorizedException">The current credentials do not allow access to the collection</exception>
        /// <exception cref="UnexpectedServerResponseException">Asset service returned an unexpected response</exception>
        public Task DeleteAssetAsync(string collectionName, string assetKey) {
            if (string.IsNullOrWhiteSpace(collectionName)) {
                throw new ArgumentException("The collection name cannot be null or empty", "collectionName");
            }

            if (string.IsNullOrWhiteSpace(assetKey)) {
                throw new ArgumentException("The asset key cannot be null or empty", "assetKey");
            }

            var request = new RestRequest {
                                              Resource = string.Format("assets/{0}/{1}", collectionName, assetKey),
                                              Method = Method.DELETE,
                                              RequestFormat = DataFormat.Json,
                                              JsonSerializer = new RestSharpDataContractJsonSerializer()
                                          };

            request.AddHeader("Accept", "application/json");

            // The continuation must return a value, so success returns true, which the caller sees
            // only as a plain Task.
            var responseTask = RestClient.ExecuteTaskAsync(request);

            return
                responseTask.ContinueAndPropagateExceptions(
                    response => {
                        switch (response.StatusCode) {
                            case System.Net.HttpStatusCode.Unauthorized:
                                throw new Errors.UnauthorizedException(response.ToErrorString());

                            case System.Net.HttpStatusCode.NotFound:
                                throw new ResourceDoesNotExistException(response.ToErrorString());

                            case System.Net.HttpStatusCode.OK:
                                return true;

                            default:
                                throw new UnexpectedServerResponseException(response.ToErrorString());
                        }
                    });
        }

        #endregion
    }
}
