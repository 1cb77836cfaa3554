/*
 * Base exception for assessment API failures, with the usual constructor set for a message, a
 * wrapped inner exception, or rebuilding from serialized data.
 */
namespace ObsaDex.CloudServices.Api.Apis.Assessment {
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class AssessmentApiException : Exception {
        public AssessmentApiException() {
        }

        public AssessmentApiException(string message) : base(message) {
        }

        public AssessmentApiException(string message, Exception inner) : base(message, inner) {
        }

        /// <summary>
        /// Serialization constructor, paired with the Serializable attribute.
        /// </summary>
        protected AssessmentApiException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) {
        }
    }
}
