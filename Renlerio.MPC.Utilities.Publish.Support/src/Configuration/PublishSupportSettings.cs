/*
 * Exposes publish and e-mail settings as static properties, each read from or written to the
 * General section through XmlSettingsHelper, with no caching here, so every get goes back to the
 * helper. Only BatchSize and DefaultTargetSite can be written; the rest are read-only.
 */
using Renlerio.Common.Configuration.DesignCenter;

namespace Renlerio.MPC.Utilities.Publish.Support.Configuration
{
    public static class PublishSupportSettings
    {
        public static int BatchSize
        {
            // 40 is the fallback handed to the reader. DefaultBatchSize reads a separate setting
            // with the same fallback, so the two values can differ.
            get { return XmlSettingsHelper.Read(SettingSection.General, Setting.General_PublishBatchSize, 40); }
            // The value is written as its decimal text, e.g. 25 is stored as "25".
            set { XmlSettingsHelper.Write(SettingSection.General, Setting.General_PublishBatchSize, value.ToString()); }
        }
        public static int DefaultBatchSize
        {
            get { return XmlSettingsHelper.Read(SettingSection.General, Setting.General_PublishBatchSizeDefault, 40); }
        }

        public static string DefaultTargetSite
        {
            get { return XmlSettingsHelper.DefaultTargetSiteName; }
            set { XmlSettingsHelper.DefaultTargetSiteName = value; }
        }

        public static string EmailFrom
        {
            get { return XmlSettingsHelper.Read(SettingSection.General, Setting.General_EmailFrom); }
        }
        public static string EmailTo
        {
            get { return XmlSettingsHelper.Read(SettingSection.General, Setting.General_EmailTo); }
        }

        public static int SmtpPort
        {
            // 25 is the fallback passed to the reader, which is the standard SMTP port.
            get { return XmlSettingsHelper.Read(SettingSection.General, Setting.General_EmailSmtpPort, 25); }
        }
        public static string SmtpServer
        {
            get { return XmlSettingsHelper.Read(SettingSection.General, Setting.General_EmailSmtpServer); }
        }
    }
}
