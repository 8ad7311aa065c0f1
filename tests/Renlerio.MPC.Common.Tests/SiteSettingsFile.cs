using System;
using System.IO;
using System.Reflection;
using Renlerio.Common.Configuration.Settings;

namespace Renlerio.MPC.Common.Tests
{
    /// <summary>
    /// Loads 009's process-wide ExpSettings from a settings.config whose site section holds the given cpq element.
    /// ExpSettings reads a file once and then only on a change event from its watcher; the test marks the
    /// settings for reload, as that event would, so that each test sees its own file whatever ran before it.
    /// </summary>
    internal static class SiteSettingsFile
    {
        public static void Use(string cpqElement)
        {
            var dir = Path.Combine(Path.GetTempPath(), "m2-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, "settings.config");
            File.WriteAllText(path,
                "<configuration><configSections>" +
                "<section name='site' type='Renlerio.Common.Configuration.Settings.SiteSection, Renlerio.Common' />" +
                "</configSections><site>" + cpqElement + "</site></configuration>");
            var flags = BindingFlags.Static | BindingFlags.NonPublic;
            typeof(ExpSettings).GetField("_refreshSettings", flags).SetValue(null, true);
            typeof(ExpSettings).GetField("_failed", flags).SetValue(null, false);
            ExpSettings.Init<GlobalSettingsBase>(null, path, false);
        }
    }
}
