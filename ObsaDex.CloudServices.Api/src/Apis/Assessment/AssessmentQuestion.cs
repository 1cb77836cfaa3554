/*
 * Represents one assessment question with its type, text, timing, ordered answers and optional
 * correct-answer index. It flags answer lists longer than 16, encodes the correct answer as a
 * single-bit value for choice questions, and compares questions field by field.
 */
namespace ObsaDex.CloudServices.Api.Apis.Assessment {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public class AssessmentQuestion : IEquatable<AssessmentQuestion> {
        private const int _maxAnswerCount = 16;

        public int Id { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public QuestionType Type { get; set; }

        public int ElapsedTimeMilliseconds { get; set; }
        public string Text { get; set; }
        public int? CorrectAnswerIndex { get; set; }
        public List<AssessmentAnswer> Answers { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsOverMaxNumberAnswers {
            get {
                return Answers.Count > _maxAnswerCount;
            }
        }

        /// <summary>
        /// Empty string for question types without choices, "0" when no correct answer is set,
        /// otherwise 1 shifted left by the index, in decimal: index 2 gives 1 &lt;&lt; 2 = 4, so
        /// "4".
        /// </summary>
        public string CorrectAnswerIndexBitShifted {
            get {
                if (!HasChoices()) {
                    return string.Empty;
                }

                if (!CorrectAnswerIndex.HasValue) {
                    return "0";
                }

                var optionValue = (1 << CorrectAnswerIndex);

                return optionValue.ToString();
            }
        }

        public AssessmentQuestion() {
            Answers = new List<AssessmentAnswer>();
        }

        public bool HasChoices() {
            return Type == QuestionType.MultipleChoice || Type == QuestionType.TrueFalse;
        }

        #region Equality methods

        public bool Equals(AssessmentQuestion other) {
            if (ReferenceEquals(null, other)) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            // SequenceEqual compares answers in order, so the same answers in a different order
            // make the questions unequal.
            return Id == other.Id
                   && Type == other.Type
                   && ElapsedTimeMilliseconds == other.ElapsedTimeMilliseconds
                   && string.Equals(Text, other.Text)
                   && Answers.SequenceEqual(other.Answers)
                   && CorrectAnswerIndex == other.CorrectAnswerIndex
                   && IsDeleted.Equals(other.IsDeleted);
        }

        #endregion
    }
}
