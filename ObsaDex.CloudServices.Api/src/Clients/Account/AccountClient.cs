/*
 * Resolves an ObsaDexUser by reading the default profile for an id through a profile API and
 * mapping that profile's data keys onto the user. The synchronous and asynchronous lookups both
 * use ParseResultAndGetUser. Both wrap unauthorized and profile-not-found failures in
 * ProfileApiException. The profile API is created lazily from the constructor's token provider and
 * URL, unless one is injected before first use.
 */
using System;
using System.Collections.Generic;
using ObsaDex.CloudServices.Api.Apis.Errors;
using ObsaDex.CloudServices.Api.Apis.Profile;
using ObsaDex.CloudServices.Api.Models;
using ObsaDex.CloudServices.Api.OAuth;
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.Clients.Account
{
    public class AccountClient : IAccountClient
    {
        private readonly IOauth2AccessTokenProvider _accessTokenProvider;
        private readonly string _accountUrl;

        private IProfileApi _profileApi;
        public IProfileApi ProfileApi
        {
            // On first read, this builds a ProfileApi from the token provider and account URL
            // given to the constructor and stores it for later reads.
            get { return _profileApi ?? (_profileApi = new ProfileApi(_accessTokenProvider, _accountUrl)); }
            // Injection works only once and only before the getter has run, because the getter
            // also fills _profileApi. Setting null throws ArgumentNullException, and any later set
            // throws InvalidOperationException.
            set
            {
                if( value == null )
                {
                    throw new ArgumentNullException( "value" );
                }

                if( _profileApi != null )
                {
                    throw new InvalidOperationException( "Cannot set the ProfileApi for this instance after it has already been set" );
                }

                _profileApi = value;
            }
        }

        public AccountClient(IOauth2AccessTokenProvider tokenProvider, string accountUrl)
        {
            _accessTokenProvider = tokenProvider;
            _accountUrl = accountUrl;
        }
        
        public ObsaDexUser GetUserForObsaDexId(string obsaDexId)
        {
            UserProfile defaultProfile;
            try
            {
                // Only unauthorized and not-found errors are wrapped below; any other exception
                // propagates unchanged.
                defaultProfile = ProfileApi.GetProfile(obsaDexId, UserProfile.DefaultProfileName);
            }
            catch (UnauthorizedException e)
            {
                throw new ProfileApiException( "Failed to get default profile for user " + obsaDexId, e );
            }
            catch (ProfileNotFoundException e)
            {
                throw new ProfileApiException("Failed to get default profile for user " + obsaDexId, e);
            }

            return ParseResultAndGetUser( obsaDexId, defaultProfile );
        }

        public System.Threading.Tasks.Task<ObsaDexUser> GetUserForObsaDexIdAsync(string obsaDexId)
        {
            // The profile request starts at once. The two delegates below decide how its outcome
            // becomes the ObsaDexUser task.
            var profileTask = ProfileApi.GetProfileAsync( obsaDexId, UserProfile.DefaultProfileName );

            Action<System.Threading.Tasks.Task<UserProfile>
                  , System.Threading.Tasks.TaskCompletionSource<ObsaDexUser>> exceptionAction = ( failedTask
                                                                                          , taskCompletionSource ) =>
            {
                // Only unauthorized and not-found inner exceptions are translated. For these, the
                // ProfileApiException is set on the completion source, and Handle(ex => true)
                // accepts every inner exception so the call does not rethrow. Any other failure is
                // left to ContinueAndPropagateExceptions.
                if( failedTask.Exception.InnerException is UnauthorizedException ||
                    failedTask.Exception.InnerException is ProfileNotFoundException )
                {
                    taskCompletionSource.SetException( new ProfileApiException( "Failed to get default profile for user " + obsaDexId, failedTask.Exception.InnerException ) );
                    failedTask.Exception.Handle( ex => true );
                }
            };

            // On success, the profile goes through the same mapping as the synchronous path.
            // Missing keys and parse failures therefore surface the same way in both paths.
            Func<UserProfile, ObsaDexUser> successAction =
                defaultProfile => ParseResultAndGetUser(obsaDexId, defaultProfile);

            return profileTask.ContinueAndPropagateExceptions( successAction, exceptionAction );
        }

        private static ObsaDexUser ParseResultAndGetUser(string obsaDexId, UserProfile defaultProfile)
        {
            try
            {
                bool isActivated;
                // IsActivated must be present and must parse as a bool, where "True" or "false"
                // pass case-insensitively. A missing key raises KeyNotFoundException, while a
                // value such as "yes" raises ProfileApiException.
                if (!bool.TryParse(defaultProfile.Data[UserProfile.DefaultKeys.IsActivated].AsType<string>(), out isActivated))
                {
                    throw new ProfileApiException("Failed to get IsActivated key from user " + obsaDexId + "'s profile");
                }

                // DisplayName is optional and falls back to an empty string. Email is required, so
                // a missing entry lands in the KeyNotFoundException handler below.
                return new ObsaDexUser
                    {
                        ObsaDexId = obsaDexId,
                        DisplayName = defaultProfile.Data.ContainsKey( UserProfile.DefaultKeys.DisplayName ) ? defaultProfile.Data[UserProfile.DefaultKeys.DisplayName].AsType<string>() : string.Empty,
                        EmailAddress = defaultProfile.Data[UserProfile.DefaultKeys.Email].AsType<string>(),
                        IsActivated = isActivated
                    };

            }
            catch (KeyNotFoundException e)
            {
                // A missing required key is reported as an access problem, with the
                // KeyNotFoundException kept as the inner exception.
                throw new AccountClientAccessException("Account key not found - check that you can access private profile keys for this user " + obsaDexId, e);
            }
        }
    }
}
