/*
 * Holds one identifier and its assessment instances; AssessmentResponses filters these groups by
 * their first instance.
 */
namespace ObsaDex.CloudServices.Api.Apis.Assessment {
    using System.Collections.Generic;

    public class AssessmentGradeResponseModel
    {
        public string Identifier { get; set; }
        public List<AssessmentInstance> Instances { get; set; }
    }
}
