/*
 * Declares capture calls: list captures, read one capture's detail by publish id, publish stored
 * files as captures, and delete a capture by publish id. Every operation has overloads with and
 * without a user id, and each overload has a blocking and a Task form. Listing also has overloads
 * that take a pagination option. Delete returns a bool.
 */
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace ObsaDex.CloudServices.Api.Apis.Library
{
    public interface ICapturesApi
    {
        /// <summary>
        /// With no pagination argument no page bounds are passed.
        /// CapturesApiPaginationOption.Default() gives the same effect explicitly, with StartIndex
        /// and Take both unset.
        /// </summary>
        CaptureListing ListCaptures();
        Task<CaptureListing> ListCapturesAsync();
        CaptureListing ListCaptures(CapturesApiPaginationOption pagination);
        Task<CaptureListing> ListCapturesAsync(CapturesApiPaginationOption pagination);
        CaptureListing ListCaptures(string obsaDexId);
        Task<CaptureListing> ListCapturesAsync(string obsaDexId);
        CaptureListing ListCaptures(string obsaDexId, CapturesApiPaginationOption pagination);
        Task<CaptureListing> ListCapturesAsync(string obsaDexId, CapturesApiPaginationOption pagination);
        CaptureDetail GetCaptureDetail(string publishId);
        Task<CaptureDetail> GetCaptureDetailAsync(string publishId);
        CaptureDetail GetCaptureDetail(string obsaDexId, string publishId);
        Task<CaptureDetail> GetCaptureDetailAsync(string obsaDexId, string publishId);
        CapturePublishResponse PublishCaptures(CapturePublishRequest request);
        Task<CapturePublishResponse> PublishCapturesAsync(CapturePublishRequest request);
        CapturePublishResponse PublishCaptures(string obsaDexId, CapturePublishRequest request);
        Task<CapturePublishResponse> PublishCapturesAsync(string obsaDexId, CapturePublishRequest request);
        bool DeleteCapture(string publishId);
        Task<bool> DeleteCaptureAsync(string publishId);
        bool DeleteCapture(string obsaDexId, string publishId);
        Task<bool> DeleteCaptureAsync(string obsaDexId, string publishId);
    }
}
