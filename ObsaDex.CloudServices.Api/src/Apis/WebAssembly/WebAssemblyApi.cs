/*
 * Wraps the project resources of the v2 API in REST calls. Each method builds a RestSharp request
 * and executes it through the RestClient inherited from BaseApi. It then passes the response to
 * ReturnOrThrow along with the one status code that counts as success for that operation. Results
 * are chained onto the execution task with ContinueAndPropagateExceptions. The class keeps no
 * state of its own beyond what the base supplies.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using RestSharp;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.Apis.WebAssembly
{
    public class WebAssemblyApi : BaseApi, IWebAssemblyApi
    {
        public WebAssemblyApi(IOauth2AccessTokenProvider accessTokenProvider, ApiConfig config)
            : base(accessTokenProvider, config, "v2", true)
        {
        }

        public Task<ProjectResponse> GetProjectAsync(string identifier)
        {
            // GetProjectAsync is the only method here that checks its identifier. A blank or
            // whitespace identifier throws synchronously, before any request or task is created.
            if( string.IsNullOrWhiteSpace( identifier ) )
            {
                throw new ArgumentException( "Identifier must be supplied to request a project.", "identifier" );
            }

            var restRequest = new RestRequest( "projects/{identifier}", Method.GET );
            // The value replaces {identifier} in the resource path, so "abc" yields projects/abc.
            restRequest.AddUrlSegment( "identifier", identifier );

            var responseTask = RestClient.ExecuteTaskAsync<ProjectResponse>( restRequest );
            // Only HTTP 200 is accepted as success, and ReturnOrThrow rejects any other status.
            return responseTask.ContinueAndPropagateExceptions( r => r.ReturnOrThrow( HttpStatusCode.OK ) );
        }

        public Task<IEnumerable<ProjectResponse>> GetProjectsAsync()
        {
            var restRequest = new RestRequest("projects", Method.GET);
            // The body is deserialized as an OData envelope that wraps a list. ReturnOrThrow turns
            // that envelope into the IEnumerable the method returns.
            var responseTask = RestClient.ExecuteTaskAsync<ODataResponse<List<ProjectResponse>>>(restRequest);
            
            return responseTask.ContinueAndPropagateExceptions(r => r.ReturnOrThrow(HttpStatusCode.OK));
        }

        public Task<IEnumerable<ProjectResponse>> GetProjectsAsync(string odataParameters)
        {
            // The parameters are appended raw after "projects?", so the caller must pass an
            // already-formed query such as "$top=10". A null or empty string yields a bare
            // "projects?".
            var restRequest = new RestRequest("projects?" + odataParameters, Method.GET);
            var responseTask = RestClient.ExecuteTaskAsync<ODataResponse<List<ProjectResponse>>>(restRequest);
            
            return responseTask.ContinueAndPropagateExceptions(r => r.ReturnOrThrow(HttpStatusCode.OK));
        }
        
        public Task<ProjectResponse> CreateProjectAsync(ProjectCreationParameters projectCreationParameters)
        {
            var restRequest = new RestRequest("projects", Method.POST);
            restRequest.AddJsonBody(projectCreationParameters);

            // The tscmultiplexinghint header is added only when the hint has non-whitespace
            // content.
            if (string.IsNullOrWhiteSpace(projectCreationParameters.MultiplexingHint) == false)
            {
                restRequest.AddHeader("tscmultiplexinghint", projectCreationParameters.MultiplexingHint);
            }

            var responseTask = RestClient.ExecuteTaskAsync<ProjectResponse>(restRequest);
            // Creation counts as successful only on 201 Created; a 200 is not accepted.
            return responseTask.ContinueAndPropagateExceptions(r => r.ReturnOrThrow(HttpStatusCode.Created));
        }

        public Task<ProjectResponse> UpdateProjectAsync(string identifier, ProjectUpdateRequest projectUpdateParameter)
        {
            // The wildcard ETag "*" in If-Match matches any current version, which makes this
            // overload an unconditional update.
            return UpdateProjectAsync(identifier, "*", projectUpdateParameter);
        }

        public Task<ProjectResponse> UpdateProjectAsync( string identifier, string eTag, ProjectUpdateRequest projectUpdateParameter )
        {
            var restRequest = new RestRequest("projects/{identifier}", Method.PUT);
            restRequest.AddUrlSegment("identifier", identifier);
            // When a real ETag is sent, the server can refuse the update if the project has
            // changed since that ETag was read.
            restRequest.AddHeader("If-Match", eTag);
            restRequest.AddJsonBody(projectUpdateParameter);

            var responseTask = RestClient.ExecuteTaskAsync<ProjectResponse>(restRequest);
            return responseTask.ContinueAndPropagateExceptions(r => r.ReturnOrThrow(HttpStatusCode.OK));
        }
        
        public Task DeleteProjectAsync(string identifier)
        {
            var restRequest = new RestRequest( "projects/{identifier}", Method.DELETE );
            restRequest.AddUrlSegment( "identifier", identifier );

            // The body type is object because a successful delete carries no content to map.
            var restResponseTask = RestClient.ExecuteTaskAsync<object>( restRequest );
            // The type arguments are written out because the lambda returns only null;
            // ProjectResponse just gives that null a type. The value from ReturnOrThrow is
            // discarded, so the only effect of the check is whether the status is 204 No Content.
            return restResponseTask.ContinueAndPropagateExceptions<IRestResponse<object>, ProjectResponse>
                (
                    r =>
                        {
                            ((IRestResponse)r).ReturnOrThrow(HttpStatusCode.NoContent);
                            return null;
                        }
                );
                        
        }

        public Task<ProjectResponse> SetTitleAsync(string identifier, string newTitle)
        {
            var restRequest = new RestRequest("projects/{identifier}/title", Method.PUT);
            restRequest.AddUrlSegment("identifier", identifier);
            // Sends only the new title, wrapped in a TitleUpdateRequest, to the title sub-resource
            // instead of doing a full project PUT. The updated project comes back on 200.
            var titleUpdate = new TitleUpdateRequest {Title = newTitle};
            restRequest.AddJsonBody( titleUpdate );

            var responseTask = RestClient.ExecuteTaskAsync<ProjectResponse>(restRequest);
            return responseTask.ContinueAndPropagateExceptions(r => r.ReturnOrThrow(HttpStatusCode.OK));
        }
    }
}
