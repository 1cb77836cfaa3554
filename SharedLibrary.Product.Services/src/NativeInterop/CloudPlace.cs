/*
 * Describes one place: a numeric index and a destination id, both fixed at construction, plus a
 * name, description, account name and logo location that callers can change later. Only the
 * identifying pair has private setters, so a place cannot be re-pointed once created.
 */
namespace SharedLibrary.Product.Services.NativeInterop
{
    public class CloudPlace : ICloudPlace
    {
        private uint _placeIndex;

        private string _destinationId;

        private string _name;

        private string _description;

        private string _accountName;

        private string _logoLocation;

        /// <summary>
        /// Unsigned, so the index cannot be negative; any uint value is accepted.
        /// </summary>
        public uint PlaceIndex
        {
            get
            {
                return _placeIndex;
            }
            private set
            {
                _placeIndex = value;
            }
        }

        public string DestinationId
        {
            get
            {
                return _destinationId;
            }
            private set
            {
                _destinationId = value;
            }
        }

        /// <summary>
        /// Name, Description, AccountName and LogoLocation stay null until a caller assigns them.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        public string AccountName
        {
            get
            {
                return _accountName;
            }
            set
            {
                _accountName = value;
            }
        }

        public string LogoLocation
        {
            get
            {
                return _logoLocation;
            }
            set
            {
                _logoLocation = value;
            }
        }

        /// <summary>
        /// Sets only the identity; the descriptive properties must be filled in separately.
        /// </summary>
        public CloudPlace(uint placeIndex, string destinationId)
        {
            PlaceIndex = placeIndex;
            DestinationId = destinationId;
        }
    }
}
