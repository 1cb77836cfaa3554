using System.Collections.Generic;
using System.Net;
using RestSharp;

namespace ObsaDex.CloudServices.Api.Apis.WebAssembly
{
    /// <summary>
    /// Return a response's data when its status is the expected one; otherwise throw
    /// ObjectModifiedException for a refused stale ETag (412) and WebAssemblyException with the
    /// status and content for any other status.
    /// </summary>
    internal static class ReturnOrThrowExtensions
    {
        public static T ReturnOrThrow<T>(this IRestResponse<T> response, HttpStatusCode expected)
        {
            ((IRestResponse)response).ReturnOrThrow(expected);
            return response.Data;
        }

        public static IEnumerable<T> ReturnOrThrow<T>(this IRestResponse<ODataResponse<List<T>>> response, HttpStatusCode expected)
        {
            ((IRestResponse)response).ReturnOrThrow(expected);
            return response.Data.Value;
        }

        public static IRestResponse ReturnOrThrow(this IRestResponse response, HttpStatusCode expected)
        {
            if (response.StatusCode == HttpStatusCode.PreconditionFailed)
            {
                throw new ObjectModifiedException(response.Content);
            }
            if (response.StatusCode != expected)
            {
                throw new WebAssemblyException(string.Format("Expected status {0} but got {1} ({2}): {3} {4}",
                                                             (int)expected, (int)response.StatusCode, response.StatusCode, response.Content, response.ErrorMessage));
            }
            return response;
        }
    }
}
