/*
 * Holds the client id, secret and STS URL shared by client configs. The setters are private, so
 * the constructor fixes these values, and it accepts nulls without checking.
 */
namespace ObsaDex.CloudServices.Api.Clients
{
    public class BaseClientConfig
    {
        public string ClientId { get; private set; }
        public string ClientSecret { get; private set; }
        public string StsUrl { get; private set; }
        
        public BaseClientConfig( string clientId, string clientSecret, string stsUrl )
        {
            ClientId = clientId;
            ClientSecret = clientSecret;
            StsUrl = stsUrl;
        }
        
    }
}
