using System;

namespace Renlerio.MPC.Common
{
    /// <summary>
    /// Low bits (0 to 8) choose the date source and override handling; bits 11 to 14 hold the
    /// change behavior, isolated with ChangeBehaviorMask.
    /// </summary>
    [Flags]
    public enum ConfigDateBehavior
    {
        [System.Xml.Serialization.XmlEnum("Current\u00A0date")]
        UseCurrentDate = 0,
        [System.Xml.Serialization.XmlEnum("Inbound\u00A0property")]
        UseInboundProperty = 1,
        [System.Xml.Serialization.XmlEnum("Allow")]
        AllowUserOverride = 2,
        [System.Xml.Serialization.XmlEnum("Determine\u00A0through\u00A0integrator")]
        IntegratorDetermineUserOverride = 4,
        [System.Xml.Serialization.XmlEnum("Invariant effective date")]
        InvariantEffectiveDate = 8,

        [System.Xml.Serialization.XmlEnum("Default")]
        ChangeBehavior_Default = 1 << 11,

        [System.Xml.Serialization.XmlEnum("Start Over")]
        ChangeBehavior_StartOver = 1 << 12,

        [System.Xml.Serialization.XmlEnum("Preserve")]
        ChangeBehavior_Preserve = 1 << 13,

        [System.Xml.Serialization.XmlEnum("Prompt")]
        ChangeBehavior_Prompt = 1 << 14,
        /// <summary>
        /// How a date change refreshes the configuration (bits 15 to 18): keep it on every change,
        /// let the user choose the restart behaviour, keep data not yet verified against the new
        /// date, or refresh it for the date.
        /// </summary>
        PreserveConfigOnAllChanges = 1 << 15,
        RestartDate = 1 << 16,
        RetainUnverifiedData = 1 << 17,
        RefreshDate = 1 << 18,

        /// <summary>
        /// Mask is 0x7800 (2048 + 4096 + 8192 + 16384); XmlIgnore keeps it out of XML, since it is
        /// not a single setting.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        ChangeBehaviorMask = ChangeBehavior_Default | ChangeBehavior_StartOver | ChangeBehavior_Preserve | ChangeBehavior_Prompt,
    }

}
