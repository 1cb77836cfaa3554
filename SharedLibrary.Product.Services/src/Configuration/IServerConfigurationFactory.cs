/*
 * Builds an IServerConfiguration through a single parameterless call, so callers supply no
 * settings themselves.
 */
namespace SharedLibrary.Product.Services.Configuration
{
    public interface IServerConfigurationFactory
    {
        IServerConfiguration MakeServerConfiguration();
    }
}
