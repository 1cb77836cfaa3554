namespace ObsaDex.CloudServices.Api.Apis
{
    /// <summary>
    /// Response to an OData request.
    /// </summary>
    /// <typeparam name="T">The type of value returned.</typeparam>
    internal class ODataResponse<T>
    {
        /// <summary>
        /// Value returned by an OData request.
        /// </summary>
        public T Value { get; set; }
    }
}
