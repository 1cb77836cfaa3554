using System;

namespace ObsaDex.CloudServices.Api.Apis.Presentation.Model
{
    /// <summary>
    /// A registration token that can be used to associate a client account with this instance.
    /// </summary>
    public class RegistrationToken
    {
        /// <summary>
        /// The actual token value.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// The URL to which the client should navigate in order to consume the registration token.
        /// </summary>
        public string ConsumptionUrl { get; set; }

        /// <summary>
        /// If not null, the maximum number of times this token can be used to associate an account.
        /// <para>If null, this token may be used indefinitely (however <see cref="ExpirationDate"/>
        /// may still limit usage).</para>
        /// </summary>
        public int? MaxUses { get; set; }

        /// <summary>
        /// If not null, represents the limit of the validity of this registration token. Server time
        /// is assumed to be UTC. Client time should be converted to UTC prior to making a comparison.
        /// <para>If null, this token remains usable indefinitely (however <see cref="MaxUses"/>
        /// may still limit usage).</para>
        /// </summary>
        public DateTime? ExpirationDate { get; set; }
    }
}
