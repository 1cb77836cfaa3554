/*
 * Declares a client that acts for one configured user. It validates the user and returns a
 * profile, issues registration tokens, creates presentations and fetches or deletes them by hash,
 * and reads named entitlements. Every call after the two ConfigureUser overloads comes as a
 * blocking method with a task-based twin.
 */
namespace ObsaDex.CloudServices.Api.Clients.Presentation {

   using ObsaDex.CloudServices.Api.Apis.Presentation.Model;
   using System;
   using System.Collections.Generic;
   using System.Threading.Tasks;

   public interface IPresentationClient {

      /// <summary>
      /// Exactly one ConfigureUser overload is meant to be called before the calls that act for a
      /// user; one takes credentials, the other a ObsaDex ID.
      /// </summary>
      void ConfigureUser(string email, string password);

      void ConfigureUser(string obsaDexId);

      PresentProfile ValidateUserAndGetProfile();

      Task<PresentProfile> ValidateUserAndGetProfileAsync();

      RegistrationToken GetRegistrationToken();

      Task<RegistrationToken> GetRegistrationTokenAsync();

      /// <summary>
      /// The registration token overloads take a lifetime, a use count, both, or neither.
      /// </summary>
      RegistrationToken GetRegistrationToken(TimeSpan validFor);

      Task<RegistrationToken> GetRegistrationTokenAsync(TimeSpan validFor);

      /// <summary>
      /// The use count is a uint, so a negative count cannot be passed.
      /// </summary>
      RegistrationToken GetRegistrationToken(uint maxUses);

      Task<RegistrationToken> GetRegistrationTokenAsync(uint maxUses);

      RegistrationToken GetRegistrationToken(TimeSpan validFor, uint maxUses);

      Task<RegistrationToken> GetRegistrationTokenAsync(TimeSpan validFor, uint maxUses);

      PresentationUpload CreatePresentation(string videoTitle, string privacy);

      Task<PresentationUpload> CreatePresentationAsync(string videoTitle, string privacy);

      /// <summary>
      /// These overloads leave out the privacy string that CreatePresentation takes.
      /// </summary>
      PresentationUpload CreatePresentationDefaultPrivacy(string videoTitle);

      Task<PresentationUpload> CreatePresentationDefaultPrivacyAsync(string videoTitle);

      /// <summary>
      /// Presentations are fetched and deleted by a hash string, not by title.
      /// </summary>
      PresentationUpload GetPresentation(string hash);

      Task<PresentationUpload> GetPresentationAsync(string hash);

      void DeletePresentation(string hash);

      Task DeletePresentationAsync(string hash);

      /// <summary>
      /// The caller passes an array of entitlement names and gets back a dictionary of string keys
      /// to string values.
      /// </summary>
      IDictionary<string, string> GetEntitlements(string[] whichEntitlements);

      Task<IDictionary<string, string>> GetEntitlementsAsync(string[] whichEntitlements);
   }
}
