/*
 * Declares share calls: create one from a request and get the share back, then update, delete or
 * read an existing share by its hash. Each call comes blocking and Task-returning.
 */
using System.Threading.Tasks;
using ObsaDex.CloudServices.Api.Models;

namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    public interface IShareApi
    {
        ShareResponse CreateShare(CreateShareRequest shareRequest);
        Task<ShareResponse> CreateShareAsync(CreateShareRequest shareRequest);
        void UpdateShare(string hash, UpdateShareRequest shareRequest);
        Task UpdateShareAsync(string hash, UpdateShareRequest shareRequest);
        void DeleteShare(string hash);
        Task DeleteShareAsync(string hash);
        ShareResponse GetShare(string hash);
        Task<ShareResponse> GetShareAsync(string hash);
    }
}
