/*
 * Signals a missing assessment; because it derives from AssessmentApiException, handlers catching
 * the base type also catch it. It keeps the same constructor set, including the serialization one.
 */
namespace ObsaDex.CloudServices.Api.Apis.Assessment {
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class AssessmentNotFoundException : AssessmentApiException {
        public AssessmentNotFoundException() {
        }

        public AssessmentNotFoundException(string message) : base(message) {
        }

        public AssessmentNotFoundException(string message, Exception inner) : base(message, inner) {
        }

        protected AssessmentNotFoundException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) {
        }
    }
}
