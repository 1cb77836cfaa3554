namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    /// <summary>
    /// Where a page of captures starts and how many it holds; an unset value is left to the
    /// service.
    /// </summary>
    public class CapturesApiPaginationOption
    {
        public int? StartIndex { get; set; }
        public int? Take { get; set; }

        public static CapturesApiPaginationOption Default()
        {
            return new CapturesApiPaginationOption();
        }

        public bool HasStartIndex()
        {
            return StartIndex.HasValue;
        }

        public bool HasTakeValue()
        {
            return Take.HasValue;
        }
    }
}
