namespace ObsaDex.CloudServices.Api.Apis.Assessment
{
    /// <summary>
    /// The names are the wire values. Only the choice types carry answers to pick from.
    /// </summary>
    public enum QuestionType
    {
        MultipleChoice,
        TrueFalse,
        FreeResponse
    }
}
