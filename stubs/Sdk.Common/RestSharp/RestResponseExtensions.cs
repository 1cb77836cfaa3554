// Stand-in for the maker's ObsaDex.CloudServices.Sdk.Common library (not served): the one-line
// description of a server reply used in exception messages.
using RestSharp;

namespace ObsaDex.CloudServices.Sdk.Common.RestSharp
{
    public static class RestResponseExtensions
    {
        /// <summary>
        /// Status code and description, the content, and the error message if any, on one line.
        /// </summary>
        public static string ToErrorString(this IRestResponse response)
        {
            var text = string.Format("{0} {1}: {2}", (int)response.StatusCode, response.StatusDescription, response.Content);
            if (!string.IsNullOrEmpty(response.ErrorMessage))
            {
                text += " Error: " + response.ErrorMessage;
            }
            return text.Replace("\r", " ").Replace("\n", " ");
        }
    }
}
