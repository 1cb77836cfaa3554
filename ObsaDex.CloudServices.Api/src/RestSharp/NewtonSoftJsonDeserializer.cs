/*
 * Turns a RestSharp response body into a typed object using Newtonsoft's JsonConvert.
 */
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Deserializers;

namespace ObsaDex.CloudServices.Api.RestSharp
{
    public class NewtonSoftJsonDeserializer : IDeserializer
    {
        public T Deserialize<T>(IRestResponse response)
        {
            // Only the raw Content string is read; the three settable properties below play no
            // part in the result.
            return JsonConvert.DeserializeObject<T>(response.Content);
        }

        public string RootElement { get; set; }
        public string Namespace { get; set; }
        public string DateFormat { get; set; }
    }
}
