/*
 * Declares a library client that finds the user's destinations and cloud places, uploads local
 * files to storage, and then places a stored ObsaDexFile into a destination. Placing a file
 * returns a CreateJobResponse, which is passed back to GetJobUpdate to read the resulting Job.
 * Publishes in a destination can be listed at the top level or nested under a parent publish, and
 * each one's detail can be fetched. Most queries come as synchronous and asynchronous pairs with
 * matching parameters.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SharedLibrary.Product.Services.NativeInterop;
using ObsaDex.CloudServices.Api;
using ObsaDex.CloudServices.Api.Apis.Library.Model;
using ObsaDex.CloudServices.Api.Clients.Upload;

namespace SharedLibrary.Product.Services.Clients
{
    public interface ILibraryClient
    {
        event EventHandler<UploadProgressEventArgs> OnStorageUploadProgressChanged;

        event EventHandler<UploadCompletedEventArgs> OnStorageUploadCompleted;

        string GetApiBaseUrl();

        string GetSignInToken();

        bool PingServer();

        /// <summary>
        /// Because the actions are a params array, callers may pass none, several, or an explicit
        /// array of required destination actions.
        /// </summary>
        List<ICloudPlace> GetCloudPlaces(params DestinationAction[] requiredSupportedActions);

        List<Destination> GetUserDestinations(params DestinationAction[] requiredSupportedActions);

        Task<List<Destination>> GetUserDestinationsAsync(params DestinationAction[] requiredSupportedActions);

        Task<ObsaDexFile> UploadFileToStorageAsync(string fileToExport, string desiredFileName);

        Task<ObsaDexFile> UploadFileToStorageAsync(string fileToExport, string desiredFileName, bool deleteLocalFileOnComplete);

        Task<ObsaDexFile> UploadFileToStorageAsync(string fileToExport, string desiredFileName, bool deleteLocalFileOnComplete, CancellationToken cancellationToken);

        /// <summary>
        /// The overloads take the destination either as an id string or as a Destination,
        /// optionally with a target: a publish id or a PublishSummary folder.
        /// </summary>
        CreateJobResponse PutFileInDestination(ObsaDexFile tscFile, string destinationId);

        CreateJobResponse PutFileInDestination(ObsaDexFile tscFile, Destination destination);

        CreateJobResponse PutFileInDestination(ObsaDexFile tscFile, string destinationId, string publishId);

        CreateJobResponse PutFileInDestination(ObsaDexFile tscFile, Destination destination, PublishSummary targetFolder);

        PublishListing ListPublishes(Destination destination);

        /// <summary>
        /// The parent publish identifies which level to list; the plain ListPublishes overload
        /// takes only the destination.
        /// </summary>
        PublishListing ListNestedPublishes(Destination destination, PublishSummary publish);

        Task<PublishListing> ListPublishesAsync(Destination destination);

        Task<PublishListing> ListNestedPublishesAsync(Destination destination, PublishSummary publish);

        PublishDetail GetPublishDetail(string destinationId, string publishId);

        PublishDetail GetPublishDetail(Destination destination, PublishSummary publish);

        Task<PublishDetail> GetPublishDetailAsync(string destinationId, string publishId);

        Task<PublishDetail> GetPublishDetailAsync(Destination destination, PublishSummary publish);

        /// <summary>
        /// Takes the CreateJobResponse returned by PutFileInDestination, so a caller can call it
        /// repeatedly to follow the job.
        /// </summary>
        Job GetJobUpdate(CreateJobResponse createJobResponse);

        Task<Job> GetJobUpdateAsync(CreateJobResponse createJobResponse);

        bool RemoveDestination(Destination destination);

        Task<bool> RemoveDestinationAsync(Destination destination);
    }
}
