namespace ObsaDex.CloudServices.Api.Clients.Account {

   using ObsaDex.CloudServices.Api.Models;
   using System.Threading.Tasks;

   public interface IAccountClient {

      /// <summary>
      /// Blocking and task-based lookups of the same user by ObsaDex ID.
      /// </summary>
      ObsaDexUser GetUserForObsaDexId(string obsaDexId);

      Task<ObsaDexUser> GetUserForObsaDexIdAsync(string obsaDexId);
   }
}
