/*
 * Wraps a list of grade response groups and answers lookups over it. It returns the flattened
 * instances of groups whose first instance matches an email or ObsaDexId, and lists every group's
 * identifier.
 */
namespace ObsaDex.CloudServices.Api.Apis.Assessment {
    using System.Collections.Generic;
    using System.Linq;

    public class AssessmentResponses
    {
        private readonly List<AssessmentGradeResponseModel> _assessmentResponses;

        public AssessmentResponses(List<AssessmentGradeResponseModel> assessmentResponses)
		{
			_assessmentResponses = assessmentResponses;
		}

	    public List<AssessmentInstance> GetResponsesByEmail(string email)
		{
			// Only the first instance is tested, so a group is returned whole or not at all;
			// groups with no instances are skipped, and matching is case-sensitive.
			return _assessmentResponses.Where( a => a.Instances.Any() && a.Instances.First().Email == email).SelectMany(a => a.Instances).ToList();
		}

	    /// <summary>
	    /// Same rule as the email lookup, keyed on the ObsaDexId of the first instance.
	    /// </summary>
	    public List<AssessmentInstance> GetResponsesByObsaDexId(string tscId)
		{
			return _assessmentResponses.Where( a => a.Instances.Any() && a.Instances.First().ObsaDexId == tscId).SelectMany(a => a.Instances).ToList();
		}

	    public IEnumerable<string> GetIdentifiers()
	    {
	        return _assessmentResponses.Select(assessmentGradeResponseModel => assessmentGradeResponseModel.Identifier).ToList();
	    }
    }
}
