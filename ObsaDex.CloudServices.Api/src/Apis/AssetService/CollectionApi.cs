/*
 * Wraps the asset service's collection endpoints for listing, creating and deleting collections,
 * each in a blocking form and a task-returning form, over the RestClient that BaseApi supplies
 * after being passed "api/v2". Every method builds a fresh JSON RestRequest, sends it, and then
 * maps the HTTP status: a few codes become specific exceptions, and any other status except 200
 * becomes UnexpectedServerResponseException. Create and delete check their arguments before
 * building the request, so bad input throws ArgumentException and nothing is sent. The async forms
 * do the status mapping in a continuation of the response task, so those exceptions arise when the
 * response arrives, not at the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using RestSharp;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.Apis.Exceptions;
using ObsaDex.CloudServices.Api.Models.AssetService;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.CloudServices.Sdk.Common;
using ObsaDex.CloudServices.Sdk.Common.RestSharp;

namespace ObsaDex.CloudServices.Api.Apis.AssetService
{
    public class CollectionApi : BaseApi, ICollectionApi
    {
        /// <summary>
        /// Use this form when requests need the token provider; the config-only constructor below
        /// passes null and false to BaseApi instead.
        /// </summary>
        public CollectionApi(IOauth2AccessTokenProvider tokenProvider, ApiConfig config)
            : base(tokenProvider, config, "api/v2", true)
        {
        }

        public CollectionApi(ApiConfig config)
            : base(null, config, "api/v2", false)
        {
        }

        public List<AssetCollection> GetAllCollections()
        {
            // A new request is built on each call, so no request state carries over from one call
            // to the next.
            var request = new RestRequest
                              {
                                  Resource = "collections",
                                  Method = Method.GET,
                                  RequestFormat = DataFormat.Json,
                                  JsonSerializer = new RestSharpDataContractJsonSerializer()
                              };

            request.AddHeader("Accept", "application/json");
            // Execute<T> deserializes the body into response.Data and does not throw on an HTTP
            // error status, so the status checks that follow decide the outcome.
            var response = RestClient.Execute<List<AssetCollection>>(request);
            // Specific statuses are matched first, and the later check turns every other non-200
            // status into UnexpectedServerResponseException. A 401 here is therefore reported as
            // an unexpected response, not as UnauthorizedException as in create and delete.
            switch(response.StatusCode)
            {
                case HttpStatusCode.NotFound:
                    throw new ResourceDoesNotExistException(response.ToErrorString());
            }

            if(response.StatusCode != HttpStatusCode.OK)
            {
                throw new UnexpectedServerResponseException(response.ToErrorString());
            }

            // Reached only when the status is 200.
            return response.Data;
        }

        public Task<List<AssetCollection>> GetAllCollectionsAsync()
        {
            var request = new RestRequest
                              {
                                  Resource = "collections",
                                  Method = Method.GET,
                                  RequestFormat = DataFormat.Json,
                                  JsonSerializer = new RestSharpDataContractJsonSerializer()
                              };

            request.AddHeader("Accept", "application/json");
            Task<IRestResponse<List<AssetCollection>>> responseTask = RestClient.ExecuteTaskAsync<List<AssetCollection>>(request);
            // The same status mapping as GetAllCollections runs in this continuation once the
            // response task completes. Its exceptions belong to the continuation, not to this
            // method's own call.
            return responseTask.ContinueAndPropagateExceptions(response =>
                                                           {
                                                               switch(response.StatusCode)
                                                               {
                                                                   case HttpStatusCode.NotFound:
                                                                       throw new ResourceDoesNotExistException(response.ToErrorString());
                                                               }

                                                               if(response.StatusCode != HttpStatusCode.OK)
                                                               {
                                                                   throw new UnexpectedServerResponseException(response.ToErrorString());
                                                               }

                                                               return response.Data;
                                                           });
        }

        public void CreateCollection(CreateCollectionRequest createRequest)
        {
            // The checks run in order and stop at the first failure, before any request is built.
            // A null createRequest fails here with NullReferenceException when Name is read.
            if(String.IsNullOrWhiteSpace(createRequest.Name))
            {
                throw new ArgumentException("The collection name cannot be empty");
            }

            // Any upper-case letter rejects the name: "myCollection" fails on 'C', while
            // "my-collection 2" passes because digits, hyphens and spaces are not upper case.
            if(createRequest.Name.Any(Char.IsUpper))
            {
                throw new ArgumentException("The collection name must contain only lower-case characters");
            }

            if(String.IsNullOrWhiteSpace(createRequest.Title))
            {
                throw new ArgumentException("The collection title cannot be empty");
            }

            if(String.IsNullOrWhiteSpace(createRequest.Description))
            {
                throw new ArgumentException("The collection description cannot be empty");
            }

            var request = new RestRequest
                              {
                                  Resource = "collections",
                                  Method = Method.POST,
                                  RequestFormat = DataFormat.Json,
                                  JsonSerializer = new RestSharpDataContractJsonSerializer()
                              };

            request.AddHeader("Accept", "application/json");
            // AddBody serializes createRequest as JSON with the serializer assigned to the request
            // above, so that serializer must be set before this call.
            request.AddBody(createRequest);

            IRestResponse response = RestClient.Execute(request);
            switch(response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    throw new UnauthorizedException(response.ToErrorString());
                case HttpStatusCode.Conflict:
                    // The conflict message is built from the requested name, not from the server's
                    // response body.
                    throw new ResourceAlreadyExistsException(String.Format("This collection already exists: {0}", createRequest.Name));
            }

            // Only 200 counts as success, so a server that answers 201 Created still raises
            // UnexpectedServerResponseException here.
            if(response.StatusCode != HttpStatusCode.OK)
            {
                throw new UnexpectedServerResponseException(response.ToErrorString());
            }
        }

        public Task CreateCollectionAsync(CreateCollectionRequest createRequest)
        {
            // Validation throws synchronously, before any task is created, so callers get
            // ArgumentException from the call itself and not from the returned task.
            if(String.IsNullOrWhiteSpace(createRequest.Name))
            {
                throw new ArgumentException("The collection name cannot be empty");
            }

            if(createRequest.Name.Any(Char.IsUpper))
            {
                throw new ArgumentException("The collection name must contain only lower-case characters");
            }

            if(String.IsNullOrWhiteSpace(createRequest.Title))
            {
                throw new ArgumentException("The collection title cannot be empty");
            }

            if(String.IsNullOrWhiteSpace(createRequest.Description))
            {
                throw new ArgumentException("The collection description cannot be empty");
            }

            var request = new RestRequest
                              {
                                  Resource = "collections",
                                  Method = Method.POST,
                                  RequestFormat = DataFormat.Json,
                                  JsonSerializer = new RestSharpDataContractJsonSerializer()
                              };

            request.AddHeader("Accept", "application/json");
            request.AddBody(createRequest);

            Task<IRestResponse> responseTask = RestClient.ExecuteTaskAsync(request);
            return responseTask.ContinueAndPropagateExceptions(response =>
                                                           {
                                                               switch(response.StatusCode)
                                                               {
                                                                   case HttpStatusCode.Unauthorized:
                                                                       throw new UnauthorizedException(response.ToErrorString());
                                                                   case HttpStatusCode.Conflict:
                                                                       throw new ResourceAlreadyExistsException(String.Format("This collection already exists: {0}", createRequest.Name));
                                                               }

                                                               if(response.StatusCode != HttpStatusCode.OK)
                                                               {
                                                                   throw new UnexpectedServerResponseException(response.ToErrorString());
                                                               }

                                                               // The value only gives the continuation a result;
                                                               // callers see the returned object as a plain Task.
                                                               return true;
                                                           });
        }

        public void DeleteCollection(string name)
        {
            // Blank names are rejected before the name is formatted into the collections/{name}
            // resource path.
            if(String.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("The collection name cannot be null or empty", "name");
            }

            var request = new RestRequest
                              {
                                  Resource = string.Format("collections/{0}", name),
                                  Method = Method.DELETE,
                                  RequestFormat = DataFormat.Json,
                                  JsonSerializer = new RestSharpDataContractJsonSerializer()
                              };

            request.AddHeader("Accept", "application/json");

            IRestResponse response = RestClient.Execute(request);
            switch(response.StatusCode)
            {
                case HttpStatusCode.Unauthorized:
                    throw new UnauthorizedException(response.ToErrorString());
                case HttpStatusCode.NotFound:
                    throw new ResourceDoesNotExistException(response.ToErrorString());
            }

            // A 204 No Content reply counts as unexpected here because only 200 is accepted.
            if(response.StatusCode != HttpStatusCode.OK)
            {
                throw new UnexpectedServerResponseException(response.ToErrorString());
            }
        }

        public Task DeleteCollectionAsync(string name)
        {
            if(String.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("The collection name cannot be null or empty", "name");
            }

            var request = new RestRequest
                              {
                                  Resource = string.Format("collections/{0}", name),
                                  Method = Method.DELETE,
                                  RequestFormat = DataFormat.Json,
                                  JsonSerializer = new RestSharpDataContractJsonSerializer()
                              };

            request.AddHeader("Accept", "application/json");

            Task<IRestResponse> responseTask = RestClient.ExecuteTaskAsync(request);
            // Unauthorized and NotFound map as in DeleteCollection, but the mapping runs only when
            // the response task completes.
            return responseTask.ContinueAndPropagateExceptions(response =>
                                                           {
                                                               switch(response.StatusCode)
                                                               {
                                                                   case HttpStatusCode.Unauthorized:
                                                                       throw new UnauthorizedException(response.ToErrorString());
                                                                   case HttpStatusCode.NotFound:
                                                                       throw new ResourceDoesNotExistException(response.ToErrorString());
                                                               }

                                                               if(response.StatusCode != HttpStatusCode.OK)
                                                               {
                                                                   throw new UnexpectedServerResponseException(response.ToErrorString());
                                                               }

                                                               return true;
                                                           });
        }
    }
}
