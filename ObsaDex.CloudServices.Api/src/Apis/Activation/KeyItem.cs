/*
 * Details of one software key as read from the key service's JSON: product, version, license type,
 * and generation and association dates.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Activation
{
    [SuppressMessage("ReSharper", "InconsistentNaming", Justification ="The deserializer behaves better with camelCase.")]
    public class KeyItem
    {
        [DataMember(Name = "product")]
        public string Product { get; set; }
        [DataMember(Name = "version")]
        public string Version { get; set; }
        /// <summary>
        /// StringEnumConverter makes Json.NET write the license type as its enum name rather than
        /// its number.
        /// </summary>
        [DataMember(Name="licenseType")]
        [JsonConverter(typeof(StringEnumConverter))]
        public LicenseType LicenseType { get; set; }
        [DataMember(Name="generationDate")]
        public DateTime GenerationDate { get; set; }
        [DataMember(Name="associationDate")]
        public DateTime AssocationDate { get; set; }
    }
}
