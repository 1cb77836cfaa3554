/*
 * Finishes a presentation whose share already exists; its video is uploaded through the storage
 * client this object exposes. Completing runs two calls in order: the share is updated to point at
 * the video's storage file, then the video's media info is posted. The blocking and async forms
 * both wrap a failure of either call in CompletePresentationFailedException and keep the original
 * exception as its inner exception.
 */
using System;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Apis.Presentation;
using ObsaDex.CloudServices.Api.Clients.Upload;
using ObsaDex.CloudServices.Api.Models;
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.Clients.Presentation
{
    /// <summary>
    /// A presentation being made: its share, and the storage client that its video is uploaded
    /// through. Complete points the share at the uploaded video and posts the video's media info.
    /// </summary>
    public class PresentationUpload
    {
        private readonly IMediaApi _mediaApi;
        private readonly IShareApi _shareApi;

        public PresentationUpload(ShareResponse share, IMediaApi mediaApi, IStorageClient storageClient, IShareApi shareApi)
        {
            Share = share;
            _mediaApi = mediaApi;
            StorageClient = storageClient;
            _shareApi = shareApi;
        }

        public ShareResponse Share { get; private set; }

        public IStorageClient StorageClient { get; private set; }

        /// <summary>
        /// mediaInfo.VideoId is the storage file id of the uploaded video.
        /// </summary>
        public void Complete(MediaInfo mediaInfo)
        {
            try
            {
                // Runs before PostMedia, so if the share update fails the media info is never
                // posted.
                _shareApi.UpdateShare(Share.Hash, new UpdateShareRequest { FileId = mediaInfo.VideoId });
                _mediaApi.PostMedia(mediaInfo);
            }
            catch (Exception e)
            {
                throw new CompletePresentationFailedException(string.Format("Completing the presentation failed. Inner Exception Message: {0}", e.Message), e);
            }
        }

        public Task CompleteAsync(MediaInfo mediaInfo)
        {
            // Chains the media post after the share update. Unwrap turns the resulting task of a
            // task into one task that ends when the post ends.
            var completeTask = _shareApi.UpdateShareAsync(Share.Hash, new UpdateShareRequest { FileId = mediaInfo.VideoId })
                                        .ContinueAndPropagateExceptions(() => _mediaApi.PostMediaAsync(mediaInfo), null)
                                        .Unwrap();

            return completeTask.ContinueAndPropagateExceptions(
                () => true,
                (failedTask, taskCompletionSource) =>
                {
                    // The wrapped exception takes its message from the first inner exception of
                    // the failed task's AggregateException.
                    taskCompletionSource.SetException(new CompletePresentationFailedException(string.Format(
                        "Completing the presentation failed. Inner Exception Message: {0}",
                        failedTask.Exception.InnerException.Message), failedTask.Exception.InnerException));
                    // Marks every inner exception as handled so the failed task is not reported as
                    // unobserved. The caller sees only the wrapped exception.
                    failedTask.Exception.Handle(ex => true);
                });
        }
    }
}
