namespace Renlerio.Common.Configuration.Settings
{
    /// <summary>
    /// Masks over <see cref="SupplementalConfigurationBehavior"/> that the forwarding policies test.
    /// </summary>
    public static class PolicySupplemental
    {
        /// <summary> Lines without a forward state are put on hold rather than forwarded. </summary>
        public const SupplementalConfigurationBehavior CoerceRestOnHold = SupplementalConfigurationBehavior.Hold;
    }
}
