/*
 * Unit tests of how AssessmentResponses looks up grade groups and of two AssessmentQuestion
 * members. They work on objects built in memory and make no server call. The fixture has three
 * groups, and the middle one has no instances, so lookups have to get past a group that has
 * nothing to match on.
 */
using System.Collections.Generic;
using System.Linq;
using ObsaDex.CloudServices.Api.Apis.Assessment;
using Xunit;

namespace ObsaDex.Tests
{
    public class AssessmentRulesTests
    {
        /// <summary>
        /// Groups in order: "first" (two instances), "empty" (none), "second" (one).
        /// </summary>
        private static AssessmentResponses Responses()
        {
            return new AssessmentResponses(new List<AssessmentGradeResponseModel>
            {
                new AssessmentGradeResponseModel
                {
                    Identifier = "first",
                    Instances = new List<AssessmentInstance>
                    {
                        new AssessmentInstance { Email = "ann@example.test", ObsaDexId = "ann", Grade = 1 },
                        new AssessmentInstance { Email = "other@example.test", ObsaDexId = "other", Grade = 2 }
                    }
                },
                new AssessmentGradeResponseModel { Identifier = "empty", Instances = new List<AssessmentInstance>() },
                new AssessmentGradeResponseModel
                {
                    Identifier = "second",
                    Instances = new List<AssessmentInstance> { new AssessmentInstance { Email = "bob@example.test", ObsaDexId = "bob", Grade = 3 } }
                }
            });
        }

        [Fact]
        public void ResponsesMatchOnTheFirstInstanceAndReturnTheWholeGroup()
        {
            var responses = Responses();

            // A lookup matches only a group's first instance and then returns the whole group. The
            // first email yields grades 1 and 2. The email that sits second in that group yields
            // nothing. The empty group is skipped by the lookups but is still listed by
            // GetIdentifiers.
            Assert.Equal(new[] { 1.0, 2.0 }, responses.GetResponsesByEmail("ann@example.test").Select(i => i.Grade));
            Assert.Empty(responses.GetResponsesByEmail("other@example.test"));
            Assert.Equal(new[] { 3.0 }, responses.GetResponsesByObsaDexId("bob").Select(i => i.Grade));
            Assert.Equal(new[] { "first", "empty", "second" }, responses.GetIdentifiers());
        }

        /// <summary>
        /// Worked cases for CorrectAnswerIndexBitShifted. FreeResponse gives an empty string even
        /// when an index is set. A null index on MultipleChoice gives "0". TrueFalse with index 3
        /// gives "8", that is 1 &lt;&lt; 3.
        /// </summary>
        [Theory]
        [InlineData(QuestionType.FreeResponse, 3, "")]
        [InlineData(QuestionType.MultipleChoice, null, "0")]
        [InlineData(QuestionType.TrueFalse, 3, "8")]
        public void CorrectAnswerIndexIsEncodedAsOneBit(QuestionType type, int? index, string expected)
        {
            var question = new AssessmentQuestion { Type = type, CorrectAnswerIndex = index };

            Assert.Equal(expected, question.CorrectAnswerIndexBitShifted);
        }

        [Fact]
        public void QuestionsWithTheSameAnswersInAnotherOrderDiffer()
        {
            var yes = new AssessmentAnswer { AnswerText = "yes" };
            var no = new AssessmentAnswer { AnswerText = "no" };
            // All three questions share the same two answer objects, so the only difference
            // between them is the order of those answers.
            var first = new AssessmentQuestion { Id = 1, Text = "q", Answers = new List<AssessmentAnswer> { yes, no } };
            var same = new AssessmentQuestion { Id = 1, Text = "q", Answers = new List<AssessmentAnswer> { yes, no } };
            var reordered = new AssessmentQuestion { Id = 1, Text = "q", Answers = new List<AssessmentAnswer> { no, yes } };

            // Equals compares the answers in order: the same list in the same order is equal, and
            // the reversed list is not.
            Assert.True(first.Equals(same));
            Assert.False(first.Equals(reordered));
        }
    }
}
