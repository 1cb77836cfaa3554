/*
 * Lists the three language codes: English, German and Japanese.
 */
namespace SharedLibrary.Product.Services.Configuration
{
        public enum LanguageCode
        {
            English,
            German,
            Japanese
        }
}
