/*
 * Holds fixed base addresses for the storage, presentation and asset services as read-only static
 * strings.
 */
namespace ObsaDex.CloudServices.Api
{
	public static class ApiUrls
	{
		public static readonly string StorageBaseUrl = "https://storage.cloudhost.example";
		public static readonly string PresentationBaseUrl = "https://presentation.cloudhost.example";
		public static readonly string AssetBaseUrl = "https://assets.cloudhost.example";
	}
}
