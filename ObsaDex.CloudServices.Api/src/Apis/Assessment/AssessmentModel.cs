/*
 * Describes a whole assessment: edit and results links, publishing and grading flags, owner
 * details, and questions grouped into int-keyed sets. It can be built empty or seeded from a
 * create response.
 */
namespace ObsaDex.CloudServices.Api.Apis.Assessment {
    using System;
    using System.Collections.Generic;

    public class AssessmentModel {
		public Uri EditUrl { get; set; }
		public Uri ResultsUrl { get; set; }
		public DateTime? CreateDate { get; set; }
		public bool HasBeenPublished { get; set; }
		public string Id { get; set; }
		public string Title { get; set; }
		public Dictionary<int, List<AssessmentQuestion>> QuestionSets { get; set; }
		public bool IsGradable { get; set; }
		public bool CanEdit { get; set; }
		public string Email { get; set; }
		public string MediaUrl { get; set; }
		public bool RequireUserId { get; set; }
		public bool SendNightlyEmail { get; set; }
		public bool IsGraded { get; set; }
		public string MediaType { get; set; }
		public bool HasUnpublishedChanges { get; set; }
		public bool IncludeLinkToResultsServiceInEmail { get; set; }
		public string ObsaDexId { get; set; }
        public TimeSpan? Duration { get; set; }

        public AssessmentModel() {}

        /// <summary>
        /// Copies only Id and the two URLs, marks the assessment unpublished and stamps CreateDate
        /// with UTC now; every other property keeps its default, so QuestionSets stays null. A null
        /// result throws NullReferenceException.
        /// </summary>
        public AssessmentModel(CreateAssessmentResponseModel result) {
            Id = result.Id;
            HasBeenPublished = false;
            CreateDate = DateTime.UtcNow;
            EditUrl = result.EditUrl;
            ResultsUrl = result.ResultsUrl;
        }
    }
}
