/*
 * Describes a cloud place with a read-only index and destination id, plus settable display fields.
 */
namespace SharedLibrary.Product.Services.NativeInterop
{
    public interface ICloudPlace
    {
        uint PlaceIndex { get; }

        string DestinationId { get; }

        string Name { get; set; }

        string Description { get; set; }

        string AccountName { get; set; }

        string LogoLocation { get; set; }
    }
}
