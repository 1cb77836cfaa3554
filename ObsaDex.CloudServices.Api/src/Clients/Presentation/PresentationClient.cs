/*
 * Wraps the presentation service's share, user, entitlement and account APIs behind one client and
 * turns their failures into presentation-specific exceptions. A caller first sets an access token
 * provider through ConfigureUser or ConfigureAccessTokenProvider. Most operations then call
 * VerifySignedIn and build a fresh API object from ApiFactory with that provider. Creating or
 * fetching a presentation reads a share and bundles it with media, storage and share APIs into a
 * PresentationUpload. Synchronous methods map errors in catch blocks, while async ones hand a
 * success function and an error-mapping function to ContinueAndPropagateExceptions.
 */
using System;
using System.Collections.Generic;
using ObsaDex.CloudServices.Api.Apis;
using ObsaDex.CloudServices.Api.Apis.Presentation;
using ObsaDex.CloudServices.Api.Apis.Presentation.Model;
using ObsaDex.CloudServices.Api.Clients.Upload;
using ObsaDex.CloudServices.Api.Models;
using ObsaDex.CloudServices.Api.OAuth;
using System.Threading.Tasks;
using ObsaDex.CloudServices.Sdk.Common;

namespace ObsaDex.CloudServices.Api.Clients.Presentation
{
	/// <summary>
	/// Keeps one config for its lifetime, but the token provider can be replaced by any later
	/// Configure call, and each request made after that uses the newest provider.
	/// </summary>
	public class PresentationClient : IPresentationClient
	{
		/// <summary>
		/// Supplies service URLs, OAuth client settings and the multiplexing hint. The constructor
		/// does not check it, so a null config fails only when a member first reads it.
		/// </summary>
		private readonly PresentationConfig _config;

		/// <summary>
		/// Null until a Configure method runs; VerifySignedIn treats null as not signed in.
		/// </summary>
		private IOauth2AccessTokenProvider _accessTokenProvider;
		private IPresentApiFactory _apiFactory;
		private IStorageClientFactory _storageClientFactory;

		/// <summary>
		/// Created on first read from the presentation base URL in the config. The setter accepts
		/// one non-null factory and only while none exists yet, so a substitute must be set before
		/// anything reads this property, or the setter throws InvalidOperationException.
		/// </summary>
		public IPresentApiFactory ApiFactory
		{
			get
			{
				return _apiFactory ?? (_apiFactory = new PresentApiFactory(GetApiConfig()));
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				if (_apiFactory != null)
				{
					throw new InvalidOperationException();
				}
				_apiFactory = value;
			}
		}

		private ApiConfig GetApiConfig()
		{
			return new ApiConfig(_config.BasePresentUrl);
		}

		/// <summary>
		/// Follows the same one-shot rule as ApiFactory: the default factory is built from the
		/// storage base URL on first read, and setting a replacement after that throws.
		/// </summary>
		public IStorageClientFactory StorageClientFactory
		{
			get
			{
				return _storageClientFactory ?? (_storageClientFactory = new StorageClientFactory(_config.BaseStorageUrl));
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				if (_storageClientFactory != null)
				{
					throw new InvalidOperationException();
				}
				_storageClientFactory = value;
			}
		}

		public PresentationClient(PresentationConfig config)
		{
			_config = config;
		}

		public void ConfigureUser(string email, string password)
		{
			SetAccessTokenProvider(email, password);
		}

		public void ConfigureUser(string obsaDexId)
		{
			SetAccessTokenProvider(obsaDexId);
		}

		public void ConfigureAccessTokenProvider(IOauth2AccessTokenProvider accessTokenProvider)
		{
			SetAccessTokenProvider(accessTokenProvider);
		}

		/// <summary>
		/// Validates by actually fetching the profile, so bad credentials show up here as
		/// PresentationUserInvalidCredentials rather than when ConfigureUser runs.
		/// </summary>
		public PresentProfile ValidateUserAndGetProfile()
		{
			return GetProfile();
		}

		public Task<PresentProfile> ValidateUserAndGetProfileAsync()
		{
			return GetProfileAsync();
		}

		public IDictionary<string, string> GetEntitlements(string[] whichEntitlements)
		{
			VerifySignedIn();
			IEntitlementsApi entitlementsApi = ApiFactory.CreateEntitlementsApi(_accessTokenProvider);
			// HandleGetEntitlementsException always throws, so null is returned only if the API
			// itself returns null.
			IDictionary<string, string> entitlements = null;
			try
			{
				entitlements = entitlementsApi.GetEntitlements(whichEntitlements);
			}
			catch (Exception e)
			{
				HandleGetEntitlementsException(e);
			}

			return entitlements;
		}

		public Task<IDictionary<string, string>> GetEntitlementsAsync(string[] whichEntitlements)
		{
			VerifySignedIn();
			IEntitlementsApi entitlementsApi = ApiFactory.CreateEntitlementsApi(_accessTokenProvider);
			Task<IDictionary<string, string>> entitlements = null;
			// Only exceptions thrown while starting the call are mapped here; a failure carried
			// inside the returned task reaches the caller unmapped.
			try
			{
				entitlements = entitlementsApi.GetEntitlementsAsync(whichEntitlements);
			}
			catch (Exception e)
			{
				HandleGetEntitlementsException(e);
			}

			return entitlements;
		}

		/// <summary>
		/// Each registration token overload builds a new account API from the current provider and
		/// forwards its arguments, without calling VerifySignedIn.
		/// </summary>
		public RegistrationToken GetRegistrationToken()
		{
			return ApiFactory.CreateAccountApi(_accessTokenProvider).GetRegistrationToken();
		}

		public Task<RegistrationToken> GetRegistrationTokenAsync()
		{
			return ApiFactory.CreateAccountApi(_accessTokenProvider).GetRegistrationTokenAsync();
		}

		public RegistrationToken GetRegistrationToken(TimeSpan validFor)
		{
			return ApiFactory.CreateAccountApi(_accessTokenProvider).GetRegistrationToken(validFor);
		}

		public Task<RegistrationToken> GetRegistrationTokenAsync(TimeSpan validFor)
		{
			return ApiFactory.CreateAccountApi(_accessTokenProvider).GetRegistrationTokenAsync(validFor);
		}

		public RegistrationToken GetRegistrationToken(uint maxUses)
		{
			return ApiFactory.CreateAccountApi(_accessTokenProvider).GetRegistrationToken(maxUses);
		}

		public Task<RegistrationToken> GetRegistrationTokenAsync(uint maxUses)
		{
			return ApiFactory.CreateAccountApi(_accessTokenProvider).GetRegistrationTokenAsync(maxUses);
		}

		public RegistrationToken GetRegistrationToken(TimeSpan validFor, uint maxUses)
		{
			return ApiFactory.CreateAccountApi(_accessTokenProvider).GetRegistrationToken(validFor, maxUses);
		}

		public Task<RegistrationToken> GetRegistrationTokenAsync(TimeSpan validFor, uint maxUses)
		{
			return ApiFactory.CreateAccountApi(_accessTokenProvider).GetRegistrationTokenAsync(validFor, maxUses);
		}

		public PresentationUpload CreatePresentation(string videoTitle, string privacy)
		{
			// The sign-in and title checks sit outside the try, so they throw
			// PresentationClientException and ArgumentException directly instead of
			// CreatePresentationFailedException.
			VerifySignedIn();
			if (string.IsNullOrWhiteSpace(videoTitle))
			{
				throw new ArgumentException("The video title cannot be empty", "videoTitle");
			}

			try
			{
				var shareApi = ApiFactory.CreateShareApi(_accessTokenProvider);
				CreateShareRequest createShareRequest = new CreateShareRequest()
				{
					Title = videoTitle
				};
				// A null or empty privacy leaves Privacy unset on the request, but a
				// whitespace-only value is still sent.
				if (!string.IsNullOrEmpty(privacy))
				{
					createShareRequest.Privacy = privacy;
				}
				var shareInformation = shareApi.CreateShare(createShareRequest);
				StorageClientConfig storageClientConfig = new StorageClientConfig()
				{
					MultiplexingHint = _config.MultiplexingHint
				};
				// The upload gets its own share API instance, separate from the one used to create
				// the share, plus a storage client that carries the configured multiplexing hint.
				var presentUpload = new PresentationUpload(shareInformation,
					ApiFactory.CreateMediaApi(_accessTokenProvider),
					StorageClientFactory.Create(_accessTokenProvider, storageClientConfig),
					ApiFactory.CreateShareApi(_accessTokenProvider));
				return presentUpload;
			}
			catch (CreateShareException e)
			{
				throw new CreatePresentationFailedException(String.Format(
					"Share API call failed. Inner Exception Message: {0}",
					e.Message), e);
			}
			catch (Exception e)
			{
				// Any other failure, including one from building the media API or the storage
				// client, is wrapped the same way with a different message.
				throw new CreatePresentationFailedException(
					String.Format("Share API call request failed with unexpected exception. Inner Exception Message: {0}", e.Message), e);
			}
		}

		public Task<PresentationUpload> CreatePresentationAsync(string videoTitle, string privacy)
		{
			// Argument and sign-in checks throw synchronously from this method rather than
			// faulting the returned task.
			VerifySignedIn();
			if (string.IsNullOrWhiteSpace(videoTitle))
			{
				throw new ArgumentException("The video title cannot be empty", "videoTitle");
			}

			// Runs when the share task faults. The task's AggregateException is unwrapped to its
			// first inner exception, which becomes the inner exception of the mapped one.
			// Handle(ex => true) then marks every inner exception as handled, so none is rethrown.
			Action<Task<ShareResponse>, TaskCompletionSource<PresentationUpload>> propagateError =
				(failedTask, taskCompletionSource) =>
				{
					if (failedTask.Exception.InnerException is CreateShareException)
					{
						taskCompletionSource.SetException(new CreatePresentationFailedException(String.Format(
							"Share API call failed. Inner Exception Message: {0}",
							failedTask.Exception.InnerException.Message), failedTask.Exception.InnerException));
						failedTask.Exception.Handle((ex) => true);
						return;
					}

					taskCompletionSource.SetException(new CreatePresentationFailedException(
						string.Format("Share API call request failed with unexpected exception. Inner Exception Message: {0}",
							failedTask.Exception.InnerException.Message), failedTask.Exception.InnerException));
					failedTask.Exception.Handle((ex) => true);
				};

			// Runs on success and builds the PresentationUpload the same way the synchronous
			// version does.
			Func<ShareResponse, PresentationUpload> finalAction = (shareResponse) =>
			{
				StorageClientConfig storageClientConfig = new StorageClientConfig()
				{
					MultiplexingHint = _config.MultiplexingHint
				};

				var presentUpload = new PresentationUpload(shareResponse,
					ApiFactory.CreateMediaApi(_accessTokenProvider),
					StorageClientFactory.Create(_accessTokenProvider, storageClientConfig),
					ApiFactory.CreateShareApi(_accessTokenProvider));
				return presentUpload;
			};

			IShareApi shareApi = ApiFactory.CreateShareApi(_accessTokenProvider);
			CreateShareRequest createShareRequest = new CreateShareRequest()
			{
				Title = videoTitle
			};
			if (!string.IsNullOrEmpty(privacy))
			{
				createShareRequest.Privacy = privacy;
			}
			// Exceptions thrown while creating the share API or starting this call are not
			// wrapped, because they occur before any continuation exists.
			var continuationTask = shareApi.CreateShareAsync(createShareRequest);

			return continuationTask.ContinueAndPropagateExceptions(finalAction, propagateError);
		}

		/// <summary>
		/// Passing null skips setting Privacy, so the request carries whatever default
		/// CreateShareRequest has.
		/// </summary>
		public PresentationUpload CreatePresentationDefaultPrivacy(string videoTitle)
		{
			return CreatePresentation(videoTitle, null);
		}

		public Task<PresentationUpload> CreatePresentationDefaultPrivacyAsync(string videoTitle)
		{
			return CreatePresentationAsync(videoTitle, null);
		}

		public PresentationUpload GetPresentation(string hash)
		{
			VerifySignedIn();
			// A blank hash is rejected before any network call. The try below maps
			// GetShareException and any other failure to GetPresentationException.
			if (string.IsNullOrWhiteSpace(hash))
			{
				throw new ArgumentException("The hash cannot be empty", "hash");
			}

			try
			{
				var shareApi = ApiFactory.CreateShareApi(_accessTokenProvider);
				var shareInformation = shareApi.GetShare(hash);
				StorageClientConfig storageClientConfig = new StorageClientConfig()
				{
					MultiplexingHint = _config.MultiplexingHint
				};
				var presentUpload = new PresentationUpload(shareInformation,
					ApiFactory.CreateMediaApi(_accessTokenProvider),
					StorageClientFactory.Create(_accessTokenProvider, storageClientConfig),
					ApiFactory.CreateShareApi(_accessTokenProvider));
				return presentUpload;
			}
			catch (GetShareException e)
			{
				throw new GetPresentationException(String.Format(
					"Share API call failed. Inner Exception Message: {0}",
					e.Message), e);
			}
			catch (Exception e)
			{
				throw new GetPresentationException(
					String.Format("Share API call request failed with unexpected exception. Inner Exception Message: {0}", e.Message), e);
			}
		}

		public Task<PresentationUpload> GetPresentationAsync(string hash)
		{
			VerifySignedIn();
			if (string.IsNullOrWhiteSpace(hash))
			{
				throw new ArgumentException("The hash cannot be empty", "hash");
			}

			// Uses the same mapping scheme as CreatePresentationAsync, applied to
			// GetShareException and GetPresentationException.
			Action<Task<ShareResponse>, TaskCompletionSource<PresentationUpload>> propagateError =
				(failedTask, taskCompletionSource) =>
				{
					if (failedTask.Exception.InnerException is GetShareException)
					{
						taskCompletionSource.SetException(new GetPresentationException(String.Format(
							"Share API call failed. Inner Exception Message: {0}",
							failedTask.Exception.InnerException.Message), failedTask.Exception.InnerException));
						failedTask.Exception.Handle((ex) => true);
						return;
					}

					taskCompletionSource.SetException(new GetPresentationException(
						string.Format("Share API call request failed with unexpected exception. Inner Exception Message: {0}",
							failedTask.Exception.InnerException.Message), failedTask.Exception.InnerException));
					failedTask.Exception.Handle((ex) => true);
				};

			Func<ShareResponse, PresentationUpload> finalAction = (shareResponse) =>
			{
				StorageClientConfig storageClientConfig = new StorageClientConfig()
				{
					MultiplexingHint = _config.MultiplexingHint
				};

				var presentUpload = new PresentationUpload(shareResponse,
					ApiFactory.CreateMediaApi(_accessTokenProvider),
					StorageClientFactory.Create(_accessTokenProvider, storageClientConfig),
					ApiFactory.CreateShareApi(_accessTokenProvider));
				return presentUpload;
			};

			IShareApi shareApi = ApiFactory.CreateShareApi(_accessTokenProvider);
			var continuationTask = shareApi.GetShareAsync(hash);

			return continuationTask.ContinueAndPropagateExceptions(finalAction, propagateError);
		}

		public void DeletePresentation(string hash)
		{
			VerifySignedIn();
			if (string.IsNullOrWhiteSpace(hash))
			{
				throw new ArgumentException("The hash cannot be empty", "hash");
			}

			try
			{
				var shareApi = ApiFactory.CreateShareApi(_accessTokenProvider);
				shareApi.DeleteShare(hash);
			}
			catch (DeleteShareException e)
			{
				// DeleteShareException and any other exception are both wrapped in
				// DeletePresentationException and differ only in the message.
				throw new DeletePresentationException(String.Format(
					"Share API call failed. Inner Exception Message: {0}",
					e.Message), e);
			}
			catch (Exception e)
			{
				throw new DeletePresentationException(
					String.Format("Share API call request failed with unexpected exception. Inner Exception Message: {0}", e.Message), e);
			}
		}

		public Task DeletePresentationAsync(string hash)
		{
			Action<Task, TaskCompletionSource<bool>> propagateError =
				(failedTask, taskCompletionSource) =>
				{
					if (failedTask.Exception.InnerException is DeleteShareException)
					{
						taskCompletionSource.SetException(new DeletePresentationException(String.Format(
							"Share API call failed. Inner Exception Message: {0}",
							failedTask.Exception.InnerException.Message), failedTask.Exception.InnerException));
						failedTask.Exception.Handle((ex) => true);
						return;
					}

					taskCompletionSource.SetException(new DeletePresentationException(
						string.Format("Share API call request failed with unexpected exception. Inner Exception Message: {0}",
							failedTask.Exception.InnerException.Message), failedTask.Exception.InnerException));
					failedTask.Exception.Handle((ex) => true);
				};

			// No sign-in or hash check runs first here; the hash goes to DeleteShareAsync as
			// given.
			IShareApi shareApi = ApiFactory.CreateShareApi(_accessTokenProvider);
			var deleteTask = shareApi.DeleteShareAsync(hash);

			// The success function returns true because the completion source is typed bool, and
			// the method's plain Task return type hides that value.
			return deleteTask.ContinueAndPropagateExceptions(() => true, propagateError);
		}

		/// <summary>
		/// Uses the resource-owner password grant. Each call replaces any earlier provider, so the
		/// last Configure call wins.
		/// </summary>
		private void SetAccessTokenProvider(string email, string password)
		{
			AccessTokenRequestConfig accessTokenRequestConfig = GetAccessTokenRequestConfig();
			_accessTokenProvider = new ResourceOwnerPasswordCredentialAccessTokenProvider(accessTokenRequestConfig, email, password);
		}

		/// <summary>
		/// Builds a client-credential provider for the given id, using the same client settings as
		/// the password flow.
		/// </summary>
		private void SetAccessTokenProvider(string obsaDexId)
		{
			AccessTokenRequestConfig accessTokenRequestConfig = GetAccessTokenRequestConfig();
			_accessTokenProvider = new ClientCredentialAccessTokenProvider(accessTokenRequestConfig, obsaDexId);
		}

		/// <summary>
		/// Stores the caller's provider as given. Passing null puts the client back into the
		/// not-signed-in state that VerifySignedIn rejects.
		/// </summary>
		private void SetAccessTokenProvider(IOauth2AccessTokenProvider accessTokenProvider)
		{
			_accessTokenProvider = accessTokenProvider;
		}

		/// <summary>
		/// Copies client id, secret, token service URL and redirect URI from the config and always
		/// requests the single trusted storage scope. Providers set through
		/// ConfigureAccessTokenProvider do not go through here.
		/// </summary>
		private AccessTokenRequestConfig GetAccessTokenRequestConfig()
		{
			string clientId = _config.ClientId;
			string clientSecret = _config.ClientSecret;
			string stsUrl = _config.StsUrl;
			Uri redirectUri = _config.RedirectUri;

			AccessTokenRequestConfig accessTokenRequestConfig = new AccessTokenRequestConfig(clientId, clientSecret, stsUrl, redirectUri,
				new[] {ApiScopes.TscStorageTrustedScope});
			return accessTokenRequestConfig;
		}

		/// <summary>
		/// Maps four user API exception types to presentation exceptions; any other exception type
		/// propagates unchanged.
		/// </summary>
		private PresentProfile GetProfile()
		{
			VerifySignedIn();

			var userApi = ApiFactory.CreateUserApi(_accessTokenProvider);

			try
			{
				var profile = userApi.GetProfile();

				return profile;
			}
			catch (InvalidCredentialsException e)
			{
				throw new PresentationUserInvalidCredentials("the user's credentials are invalid", e);
			}
			catch (ServiceUnavailableException e)
			{
				throw new PresentationServiceUnavailableException("Presentation service is not available", e);
			}
			catch (UnauthorizedUserException e)
			{
				throw new PresentationUserUnauthorizedException("user is not authorized to access this Presentation service", e);
			}
			catch (PresentApiException e)
			{
				throw new PresentationClientException(string.Format("an unexpected error occurred. Inner Exception Message: {0}", e.Message), e);
			}
		}

		private Task<PresentProfile> GetProfileAsync()
		{
			VerifySignedIn();

			var userApi = ApiFactory.CreateUserApi(_accessTokenProvider);
			var continuationTask = userApi.GetProfileAsync();

			// Maps the same four inner exception types as GetProfile, wraps each one with the
			// original as its inner exception, and marks it handled.
			Action<Task<PresentProfile>, TaskCompletionSource<PresentProfile>> propagateError =
				(failedTask, taskCompletionSource) =>
				{
					if (failedTask.Exception.InnerException is InvalidCredentialsException)
					{
						taskCompletionSource.SetException(new PresentationUserInvalidCredentials("the user's credentials are invalid", failedTask.Exception.InnerException));
						failedTask.Exception.Handle((ex) => true);
					}

					if (failedTask.Exception.InnerException is ServiceUnavailableException)
					{
						taskCompletionSource.SetException(new PresentationServiceUnavailableException("Presentation service is not available", failedTask.Exception.InnerException));
						failedTask.Exception.Handle((ex) => true);
					}

					if (failedTask.Exception.InnerException is UnauthorizedUserException)
					{
						taskCompletionSource.SetException(new PresentationUserUnauthorizedException("user is not authorized to access this Presentation service", failedTask.Exception.InnerException));
						failedTask.Exception.Handle((ex) => true);
					}

					if (failedTask.Exception.InnerException is PresentApiException)
					{
						taskCompletionSource.SetException(new PresentationClientException(string.Format("an unexpected error occurred. Inner Exception Message: {0}", failedTask.Exception.InnerException.Message), failedTask.Exception.InnerException));
						failedTask.Exception.Handle((ex) => true);
					}
				};

			// On success the profile passes through unchanged.
			Func<PresentProfile, PresentProfile> finalAction = (profile) => {return profile;};

			return continuationTask.ContinueAndPropagateExceptions(finalAction, propagateError);
		}

		/// <summary>
		/// Only checks that a provider exists; it neither contacts the service nor checks the
		/// credentials.
		/// </summary>
		private void VerifySignedIn()
		{
			if (_accessTokenProvider == null)
			{
				throw new PresentationClientException("not signed in");
			}
		}

		/// <summary>
		/// Always throws. Matching uses exact runtime types, so a subclass of any listed exception
		/// is not mapped and is rethrown as it is. For example, an ArgumentNullException derives
		/// from ArgumentException but still falls to the last branch.
		/// </summary>
		private static void HandleGetEntitlementsException(Exception ex)
		{
			if (ex.GetType() == typeof(ArgumentException))
			{
				throw new PresentationClientException(ex.Message, ex);
			}
			else if (ex.GetType() == typeof(ServiceUnavailableException))
			{
				throw new PresentationServiceUnavailableException("Presentation service is not available", ex);
			}
			else if (ex.GetType() == typeof(UnauthorizedUserException))
			{
				throw new PresentationUserUnauthorizedException("user is not authorized to access this Presentation service", ex);
			}
			else if (ex.GetType() == typeof(PresentApiException))
			{
				throw new PresentationClientException(
					String.Format("an unexpected error occurred. Inner Exception Message: {0}",
						ex.Message), ex);
			}
			else
			{
				throw ex;
			}
		}
	}
}
