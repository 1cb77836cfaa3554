/*
 * Publishes a video's metadata by POSTing it as JSON to media/{videoId}. Both methods copy the
 * fields of a MediaInfo into a PostMediaRequest body and serialize it with a data-contract JSON
 * serializer. They treat anything other than 200 OK as failure, raised as PostMediaException.
 */
using ObsaDex.CloudServices.Api.Apis.Presentation.Model;
using System.Net;
using System.Threading.Tasks;
using RestSharp;
using ObsaDex.CloudServices.Api.Models;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.CloudServices.Sdk.Common;


namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    public class MediaApi : BaseApi, IMediaApi
    {
        /// <summary>
        /// Format template filled with the video id, so id "abc" gives resource media/abc.
        /// </summary>
        private const string _mediaApiEndpoint = "media/{0}";

        public MediaApi(IOauth2AccessTokenProvider tokenProvider, ApiConfig config)
            : base(tokenProvider, config, "api/v1", true)
        { }

        public void PostMedia(MediaInfo mediaInfo)
        {
            // mediaInfo is dereferenced immediately, so a null argument throws before any request
            // is built.
            var request = new RestRequest(string.Format(_mediaApiEndpoint, mediaInfo.VideoId), Method.POST);
            request.AddHeader("Accept", "application/json");
            request.RequestFormat = DataFormat.Json;
            // Replaces RestSharp's default JSON serializer for this request's body.
            request.JsonSerializer = new RestSharpDataContractJsonSerializer();

            // Three ids are renamed on the way: XmpId, PosterId and SpriteId go out as XmpFileId,
            // PosterFileId and SpriteFileId.
            PostMediaRequest requestBody = new PostMediaRequest()
            {
                Title = mediaInfo.Title,
                Description = mediaInfo.Description,
                Latitude = mediaInfo.Latitude,
                Longitude = mediaInfo.Longitude,
                IsReview = mediaInfo.IsReview,
                DateRecorded = mediaInfo.DateRecorded,
                Tags = mediaInfo.Tags,
                XmpFileId = mediaInfo.XmpId,
                PosterFileId = mediaInfo.PosterId,
                SpriteFileId = mediaInfo.SpriteId
            };

            request.AddBody(requestBody);
            var response = RestClient.Execute(request);
            // Only exactly 200 passes. A 201, a 204 or a transport failure with no status all
            // throw, with the status and its description in the message.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new PostMediaException(string.Format("Server returned: {0} {1}", response.StatusCode.ToString(), response.StatusDescription));
            }
        }
        
        public Task PostMediaAsync(MediaInfo mediaInfo)
        {
            var request = new RestRequest(string.Format(_mediaApiEndpoint, mediaInfo.VideoId), Method.POST);
            request.AddHeader("Accept", "application/json");
            request.RequestFormat = DataFormat.Json;
            request.JsonSerializer = new RestSharpDataContractJsonSerializer();

            PostMediaRequest requestBody = new PostMediaRequest()
            {
                Title = mediaInfo.Title,
                Description = mediaInfo.Description,
                Latitude = mediaInfo.Latitude,
                Longitude = mediaInfo.Longitude,
                IsReview = mediaInfo.IsReview,
                DateRecorded = mediaInfo.DateRecorded,
                Tags = mediaInfo.Tags,
                XmpFileId = mediaInfo.XmpId,
                PosterFileId = mediaInfo.PosterId,
                SpriteFileId = mediaInfo.SpriteId
            };

            request.AddBody(requestBody);
            var task = RestClient.ExecuteTaskAsync(request);
            return task.ContinueAndPropagateExceptions(response =>
            {
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new PostMediaException(string.Format("Server returned: {0} {1}", response.StatusCode.ToString(), response.StatusDescription));
                }
                // true is returned only because the continuation must yield a value; callers see a
                // Task and never read it.
                return true;
            });
        }
    }
}
