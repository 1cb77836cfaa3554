namespace ObsaDex.CloudServices.Api.Apis.Activation
{
    /// <summary>
    /// The kind of licence a key grants; the names are the wire values.
    /// </summary>
    public enum LicenseType
    {
        Trial,
        Perpetual,
        Subscription
    }
}
