// Stand-in for the maker's ObsaDex.CloudServices.Sdk.Common library (not served): the header a
// caller adds to route a request.
namespace ObsaDex.CloudServices.Sdk.Common
{
    /// <summary>
    /// A request header, by name and value, that routes a request on the server.
    /// </summary>
    public interface IMultiplexingHint
    {
        string GetName();

        string GetValue();
    }
}
