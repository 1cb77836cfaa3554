/*
 * Declares the library operations that LibraryApi implements, each as a blocking call and a Task
 * twin. Destinations can be listed and removed. Publishes can be listed at a destination's top
 * level, listed inside a folder publish, or read one at a time. A stored file can be put in a
 * destination to start a job, and a job can be read by id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace ObsaDex.CloudServices.Api.Apis.Library
{
    /// <summary>
    /// A user's publish destinations, the publishes in them, and the jobs that make those
    /// publishes. A null or blank user id means the current user.
    /// </summary>
    public interface ILibraryApi
    {
        List<Destination> ListDestinations(string obsaDexId);
        Task<List<Destination>> ListDestinationsAsync(string obsaDexId);
        bool RemoveDestination(string obsaDexId, string destinationId);
        Task<bool> RemoveDestinationAsync(string obsaDexId, string destinationId);
        PublishListing ListPublishes(string obsaDexId, string destinationId);
        Task<PublishListing> ListPublishesAsync(string obsaDexId, string destinationId);
        PublishListing ListNestedPublishes(string obsaDexId, string destinationId, string publishId);
        Task<PublishListing> ListNestedPublishesAsync(string obsaDexId, string destinationId, string publishId);
        PublishDetail GetPublishDetail(string obsaDexId, string destinationId, string publishId);
        Task<PublishDetail> GetPublishDetailAsync(string obsaDexId, string destinationId, string publishId);
        /// <summary>
        /// folderPublishId may be blank, which places the file directly in the destination. The
        /// response carries only the id of the job that makes the publish.
        /// </summary>
        CreateJobResponse PutFileInDestination(string obsaDexId, string destinationId, string fileId, string folderPublishId);
        Task<CreateJobResponse> PutFileInDestinationAsync(string obsaDexId, string destinationId, string fileId, string folderPublishId);
        Job GetJob(string obsaDexId, string jobId);
        Task<Job> GetJobAsync(string obsaDexId, string jobId);
    }
}
