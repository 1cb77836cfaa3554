/*
 * Holds the product's selected TargetServer, which can be read and also changed.
 */
using SharedLibrary.Product.Services.Model;

namespace SharedLibrary.Product.Services.Configuration
{
    public interface IProductConfiguration
    {
        TargetServer TargetServer { get; set; }
    }
}
