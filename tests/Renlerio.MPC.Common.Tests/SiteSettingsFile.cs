using System;
using System.IO;
using System.Reflection;
using Renlerio.Common.Configuration.Settings;

namespace Renlerio.MPC.Common.Tests
{
    /// <summary>
    /// Loads 009's process-wide ExpSettings from a settings.config whose site section holds the given cpq element,
    /// until the returned object is disposed, which brings back the settings file (or the unloaded state) before it.
    /// ExpSettings reads a file once and then only on a change event from its watcher; this marks the settings for
    /// reload, as that event would, so that each test sees its own file whatever ran before it.
    /// </summary>
    internal static class SiteSettingsFile
    {
        private const BindingFlags Flags = BindingFlags.Static | BindingFlags.NonPublic;

        private static FieldInfo field(string name) => typeof(ExpSettings).GetField(name, Flags);

        public static IDisposable Use(string cpqElement)
        {
            var dir = Path.Combine(Path.GetTempPath(), "m2-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, "settings.config");
            File.WriteAllText(path,
                "<configuration><configSections>" +
                "<section name='site' type='Renlerio.Common.Configuration.Settings.SiteSection, Renlerio.Common' />" +
                "</configSections><site>" + cpqElement + "</site></configuration>");
            var previous = ExpSettings.Initialized ? (string)field("_actualSettingsFile").GetValue(null) : null;
            load(path);
            return new Restore(previous);
        }

        private static void load(string path)
        {
            field("_refreshSettings").SetValue(null, true);
            field("_failed").SetValue(null, false);
            ExpSettings.Init<GlobalSettingsBase>(null, path, false);
        }

        private sealed class Restore : IDisposable
        {
            private readonly string _previous;

            public Restore(string previous) => _previous = previous;

            public void Dispose()
            {
                if (_previous != null)
                {
                    load(_previous);
                    return;
                }
                // nothing was loaded before: the next use loads settings as on a first use
                field("_configData").SetValue(null, null);
                field("_preferredSettingsFile").SetValue(null, null);
                field("_actualSettingsFile").SetValue(null, null);
                field("_refreshSettings").SetValue(null, true);
                field("_failed").SetValue(null, false);
            }
        }
    }
}
