using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace ObsaDex.CloudServices.Api.Apis.Activation
{
    /// <summary>
    /// A list of the user's product keys; ObsaDexId is not filled by the parser.
    /// </summary>
    public class UserKeys : List<ProductKey>
    {
        public string ObsaDexId { get; set; }
    }
}
