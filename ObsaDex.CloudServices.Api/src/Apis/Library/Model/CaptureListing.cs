/*
 * Wraps the capture summaries that the capture listing calls return.
 */
using System.Collections.Generic;

namespace ObsaDex.CloudServices.Api.Apis.Library.Model
{
    public class CaptureListing
    {
        public List<CaptureSummary> Publishes { get; set; }
    }
}
