/*
 * Wraps the publish summaries that ListPublishes and ListNestedPublishes return.
 */
using System.Collections.Generic;

namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    public class PublishListing
    {
        public List<PublishSummary> Publishes { get; set; }
    }
}
