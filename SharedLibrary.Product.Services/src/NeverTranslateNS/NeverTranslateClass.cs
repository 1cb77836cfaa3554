/*
 * Offers a helper that ignores its input and always returns null.
 */
namespace NeverTranslateNS
{
	internal static class NeverTranslateClass
	{
		public static string NeverTranslate(string s)
		{
			return null;
		}
	}
}
