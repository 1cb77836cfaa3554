/*
 * Names the three server environments a product configuration can target.
 */
namespace SharedLibrary.Product.Services.Model
{
    public enum TargetServer
    {
        Development,
        Stage,
        Live
    }
}
