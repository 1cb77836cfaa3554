/*
 * Pairs a key string with its KeyItem details.
 */
namespace ObsaDex.CloudServices.Api.Apis.Activation
{
    public class ProductKey
    {
        public string Key { get; set; }
        public KeyItem KeyItem { get; set; }
    }
}
