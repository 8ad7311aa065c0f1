using System;
using System.Linq;
using Renlerio.Common.Configuration.DesignCenter;

namespace Renlerio.MPC.Common.Utility
{
    // This class should remain temporarily freestanding from the MPC.Common (or Renlerio.Common?) until we isolate the Engine
    // and Application Server processes to read from the system settings directly.
    public static class DesignCenterSettingsHelper
    {
        /// <summary>
        /// Never returns null. An undecodable key still gives a licence object, whose user count of
        /// 0 marks it as invalid.
        /// </summary>
        public static RenlerioLicense GetLicense()
        {
            string key = GetXmlSetting(SettingSection.Miscellaneous, Setting.RenlerioLicenseKey);
            string serial = GetXmlSetting(SettingSection.Miscellaneous, Setting.RenlerioLicenseSerial);
            // The key setting is passed as companyName and the serial setting as the licence key.
            // Swapping them changes the decode.
            LicenseHelper.TryDecode(key, serial, out RenlerioLicense license);
            if (license == null)
            {
                license = new RenlerioLicense() { CompanyName = "UNLICENSED" };
            }
            // Integration flags are read from the settings file only when the licence enables
            // Dynamics. Otherwise they all stay false.
            if (!license.IntegrateDynamics)
                return license;
            // Try to read the enabled integrations from the system settings file.
            try
            {
                license.ActiveIntegrations.DynamicsCrm = parseBool(XmlSettingsHelper.Read(SettingSection.Miscellaneous, Setting.CrmOptions, "dynamicsCrm"));
                license.ActiveIntegrations.DynamicsGp = parseBool(XmlSettingsHelper.Read(SettingSection.Miscellaneous, Setting.CrmOptions, "dynamicsGp"));
                license.ActiveIntegrations.DynamicsAx = parseBool(XmlSettingsHelper.Read(SettingSection.Miscellaneous, Setting.CrmOptions, "dynamicsAx"));
                license.ActiveIntegrations.DynamicsNav = parseBool(XmlSettingsHelper.Read(SettingSection.Miscellaneous, Setting.CrmOptions, "dynamicsNav"));
            }
            catch (Exception ex)
            {
                // A read failure keeps whatever flags were already set and still returns the
                // licence.
                Renlerio.Common.Utility.Log.WriteException(ex, "Unable to read Dynamics license usage information from settings file.");
            }

            return license;
        }

        private static bool parseBool(string text)
        {
            // Accepts "1" or true in any casing. Anything else, including null, gives false.
            return string.Equals(text, "1") || (bool.TryParse(text, out var result) && result);
        }

        public static string GetXmlSettingSection(SettingSection section)
        {
            // The trim is a hack to fix extra characters being read
            return XmlSettingsHelper.ReadSection(section)?.Trim();
        }

        /// <summary>
        /// defaultValue is not applied. A missing setting gives whatever Read returns, possibly
        /// null.
        /// </summary>
        public static string GetXmlSetting(SettingSection section, Setting setting, string defaultValue = "")
        {
            // The trim is a hack to fix extra characters being read
            return XmlSettingsHelper.Read(section, setting)?.Trim();
        }
    }
}
