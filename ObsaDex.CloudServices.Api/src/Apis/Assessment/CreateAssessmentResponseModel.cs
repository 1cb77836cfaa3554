/*
 * Holds the new assessment's Id and URLs, which AssessmentModel's constructor copies.
 */
namespace ObsaDex.CloudServices.Api.Apis.Assessment {
    using System;

public class CreateAssessmentResponseModel {
        public Uri EditUrl { get; set; }
        public Uri ResultsUrl { get; set; }
        public string Id { get; set; }
    }
}
