/*
 * Holds the base URL string given at construction and exposes it read-only through BaseUrl.
 */
namespace ObsaDex.CloudServices.Api.Apis
{
    public class ApiConfig
    {
        readonly string _baseUrl;

        public string BaseUrl { get { return _baseUrl; } }

        public ApiConfig(string baseUrl)
        {
            _baseUrl = baseUrl;
        }
    }
}
