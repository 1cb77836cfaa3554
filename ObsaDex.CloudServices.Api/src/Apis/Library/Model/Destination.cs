using System.Collections.Generic;

namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    /// <summary>
    /// A cloud place that files can be put in.
    /// </summary>
    public class Destination
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string AccountName { get; set; }
        public string LogoUrl { get; set; }
        public List<DestinationAction> SupportedActions { get; set; }
    }
}
