/*
 * Builds an IStorageClient from an OAuth2 access token provider, with or without a
 * StorageClientConfig.
 */
namespace ObsaDex.CloudServices.Api.Clients.Upload {

   using ObsaDex.CloudServices.Api.OAuth;

   public interface IStorageClientFactory {

      IStorageClient Create( 
         IOauth2AccessTokenProvider accessTokenProvider
      );

      IStorageClient Create( 
         IOauth2AccessTokenProvider accessTokenProvider,
         StorageClientConfig storageClientConfig
      );
   }
}
