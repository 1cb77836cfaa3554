/*
 * Declares reading the server information, as a blocking call and a Task twin.
 */
using System.Threading.Tasks;

namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    public interface IInstanceApi
    {
        ServerInformation GetServerInformation();
        Task<ServerInformation> GetServerInformationAsync();
    }
}
