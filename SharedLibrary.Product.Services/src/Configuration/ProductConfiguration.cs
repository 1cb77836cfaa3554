/*
 * Holds which TargetServer the product should use, as a plain read-write property with no checks.
 */
using System.Runtime.CompilerServices;
using SharedLibrary.Product.Services.Model;
using System.IO.IsolatedStorage;


namespace SharedLibrary.Product.Services.Configuration
{
    public class ProductConfiguration : IProductConfiguration
    {
        /// <summary>
        /// Holds the default value of TargetServer's type until the setter is called.
        /// </summary>
        private TargetServer _targetServer;

        public ProductConfiguration()
		{
        }

        public TargetServer TargetServer
        {
            get
            {
                return _targetServer;
            }
            set
            {
                _targetServer = value;
            }
        }
    }
}
