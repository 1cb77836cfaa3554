/*
 * Declares assessment calls. They read an assessment, its responses or an analytics report, create
 * an assessment from a model, and delete one with a flag for keeping its analytics. They can also
 * move an assessment to another user id. Each call comes as a blocking method and a Task-returning
 * twin. A settable multiplexing hint property sits beside them.
 */
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Models;
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.Apis.Assessment
{
    public interface IAssessmentApi
    {
        IMultiplexingHint AssessmentMultiplexingHint { get; set; }

        AssessmentModel GetAssessment(string assessmentId);
        Task<AssessmentModel> GetAssessmentAsync(string assessmentId);
        AssessmentResponses GetAssessmentResponses(string assessmentId);
        Task<AssessmentResponses> GetAssessmentResponsesAsync(string assessmentId);
        AnalyticsReportResponse GetAnalyticsReport(string id);
        Task<AnalyticsReportResponse> GetAnalyticsReportAsync(string id);
        CreateAssessmentResponseModel CreateAssessment(CreateAssessmentModel createAssessmentModel);
        Task<CreateAssessmentResponseModel> CreateAssessmentAsync(CreateAssessmentModel createAssessmentModel);
        bool DeleteAssessment(string assessmentId, bool keepAnalytics);
        Task<bool> DeleteAssessmentAsync(string assessmentId, bool keepAnalytics);
        void TransferAssessmentOwnership(string assessmentId, string newOwnerObsaDexId);
        Task TransferAssessmentOwnershipAsync(string assessmentId, string newOwnerObsaDexId);
    }
}
