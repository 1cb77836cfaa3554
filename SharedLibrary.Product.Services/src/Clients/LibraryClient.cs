/*
 * Wraps a LibraryApi made with the base class's token provider. Most methods take destination and
 * publish objects, pass on only their ids, and give null as the first argument of every LibraryApi
 * call. Destinations can be filtered to those supporting all of a set of actions and turned into
 * numbered cloud places. Putting a file into a destination returns a job response. Its job id is
 * then passed to GetJobUpdate or GetJobUpdateAsync to read the job's state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api;
using ObsaDex.CloudServices.Api.Apis.Library;
using ObsaDex.CloudServices.Api.Apis.Library.Model;
using ObsaDex.CloudServices.Sdk.Common;
using SharedLibrary.Product.Services.Configuration;
using SharedLibrary.Product.Services.NativeInterop;

namespace SharedLibrary.Product.Services.Clients
{
    /// <summary>
    /// The signed-in user's cloud places (destinations), the files put in them, and the jobs that
    /// put them there, through the library API of the configured server.
    /// </summary>
    public class LibraryClient : CloudClientBase, ILibraryClient
    {
        private readonly LibraryApi _libraryApi;

        public LibraryClient(IServerConfiguration serverConfiguration)
            : base(serverConfiguration)
        {
            // Built once with the shared token provider and a config for the API base URL.
            _libraryApi = new LibraryApi(_accessTokenProvider, ApiConfig);
        }

        /// <summary>
        /// A place's index is its position in the list.
        /// </summary>
        public List<ICloudPlace> GetCloudPlaces(params DestinationAction[] requiredSupportedActions)
        {
            // The index counts over the filtered list, so a destination's index depends on the
            // required actions. With destinations A, B and C, where only B and C support the
            // action, B gets 0 and C gets 1.
            return GetUserDestinations(requiredSupportedActions)
                .Select((destination, index) => (ICloudPlace)new CloudPlace((uint)index, destination.Id)
                                                              {
                                                                  Name = destination.Name,
                                                                  Description = destination.Description,
                                                                  AccountName = destination.AccountName,
                                                                  LogoLocation = destination.LogoUrl
                                                              })
                .ToList();
        }

        public List<Destination> GetUserDestinations(params DestinationAction[] requiredSupportedActions)
        {
            // Fetches every destination, then filters them here on the client.
            return SupportingAll(_libraryApi.ListDestinations(null), requiredSupportedActions);
        }

        public Task<List<Destination>> GetUserDestinationsAsync(params DestinationAction[] requiredSupportedActions)
        {
            // The same filter, applied once the asynchronous list arrives.
            return _libraryApi.ListDestinationsAsync(null).ContinueAndPropagateExceptions(destinations => SupportingAll(destinations, requiredSupportedActions));
        }

        private static List<Destination> SupportingAll(List<Destination> destinations, DestinationAction[] requiredSupportedActions)
        {
            // A destination passes only if its SupportedActions contain every required action.
            // With no required actions, All is true for each one, so the whole list is returned.
            return destinations.Where(destination => requiredSupportedActions.All(destination.SupportedActions.Contains)).ToList();
        }

        public CreateJobResponse PutFileInDestination(ObsaDexFile tscFile, string destinationId)
        {
            // No publish id, so no target folder is named.
            return PutFileInDestination(tscFile, destinationId, null);
        }

        public CreateJobResponse PutFileInDestination(ObsaDexFile tscFile, Destination destination)
        {
            return PutFileInDestination(tscFile, destination.Id, null);
        }

        public CreateJobResponse PutFileInDestination(ObsaDexFile tscFile, string destinationId, string publishId)
        {
            // Only the file's Id is sent; its ContentUrl is not used.
            return _libraryApi.PutFileInDestination(null, destinationId, tscFile.Id, publishId);
        }

        public CreateJobResponse PutFileInDestination(ObsaDexFile tscFile, Destination destination, PublishSummary targetFolder)
        {
            // The target folder is a publish, and its Id fills the publish id slot.
            return PutFileInDestination(tscFile, destination.Id, targetFolder.Id);
        }

        public PublishListing ListPublishes(Destination destination)
        {
            return _libraryApi.ListPublishes(null, destination.Id);
        }

        public PublishListing ListNestedPublishes(Destination destination, PublishSummary publish)
        {
            // Like ListPublishes, but also passes the publish's id.
            return _libraryApi.ListNestedPublishes(null, destination.Id, publish.Id);
        }

        public Task<PublishListing> ListPublishesAsync(Destination destination)
        {
            return _libraryApi.ListPublishesAsync(null, destination.Id);
        }

        public Task<PublishListing> ListNestedPublishesAsync(Destination destination, PublishSummary publish)
        {
            return _libraryApi.ListNestedPublishesAsync(null, destination.Id, publish.Id);
        }

        public PublishDetail GetPublishDetail(string destinationId, string publishId)
        {
            return _libraryApi.GetPublishDetail(null, destinationId, publishId);
        }

        public PublishDetail GetPublishDetail(Destination destination, PublishSummary publish)
        {
            // Only the two ids are used; the objects' other fields are ignored.
            return GetPublishDetail(destination.Id, publish.Id);
        }

        public Task<PublishDetail> GetPublishDetailAsync(string destinationId, string publishId)
        {
            return _libraryApi.GetPublishDetailAsync(null, destinationId, publishId);
        }

        public Task<PublishDetail> GetPublishDetailAsync(Destination destination, PublishSummary publish)
        {
            return GetPublishDetailAsync(destination.Id, publish.Id);
        }

        public Job GetJobUpdate(CreateJobResponse createJobResponse)
        {
            // Each call fetches the job afresh, using only the JobId from PutFileInDestination's
            // response.
            return _libraryApi.GetJob(null, createJobResponse.JobId);
        }

        public Task<Job> GetJobUpdateAsync(CreateJobResponse createJobResponse)
        {
            return _libraryApi.GetJobAsync(null, createJobResponse.JobId);
        }

        public bool RemoveDestination(Destination destination)
        {
            // Returns the library API's boolean unchanged.
            return _libraryApi.RemoveDestination(null, destination.Id);
        }

        public Task<bool> RemoveDestinationAsync(Destination destination)
        {
            return _libraryApi.RemoveDestinationAsync(null, destination.Id);
        }
    }
}
