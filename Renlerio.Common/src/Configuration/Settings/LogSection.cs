/*
 * Maps three optional XML attributes to typed log properties with declared defaults, and limits
 * maxLogEntries to a fixed range. CreateSettings copies the current values into a new LogSettings
 * object. ExpSettings builds a bare instance of this section to get the defaults while no
 * configuration is loaded.
 */
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using Renlerio.Common.Utility;

namespace Renlerio.Common.Configuration.Settings
{
    // Config. Section
    public sealed class LogSection : ConfigurationSection, IConfigSettings<LogSettings>
    {
        #region CONSTANTS

        /// <summary>
        /// Attribute names exactly as they appear in the settings file.
        /// </summary>
        const string SETTING_VERBOSITY = "verbosity";
        const string SETTING_MAXLOGENTRIES = "maxLogEntries";
        const string SETTING_ASYNC = "async";

        public const LogVerbosity DefaultVerbosity = LogVerbosity.Standard;
        public const int MinMaxLogEntries = 1;
        /// <summary>
        /// The IntegerValidator below uses this bound. A value outside 1 to 25000 fails validation
        /// when the section is read. ConfigData.Get then logs the error and caches a new section,
        /// so all three settings fall back to their defaults.
        /// </summary>
        public const int MaxMaxLogEntries = 25000;
        /// <summary>
        /// Used when the attribute is absent. It lies within the validated range.
        /// </summary>
        public const int DefaultMaxLogEntries = 1000;

        public const bool DefaultAsync = true;
        
		#endregion

        #region CONCRETE IMPLEMENTATIONS OF IConfigSettings<LogSettings>

        public LogSettings CreateSettings(bool factorOverrides)
        {
            // Takes a snapshot of the values, so later changes to the section do not affect the
            // returned object.
            return new LogSettings
            {
                Verbosity = Verbosity,
                MaxLogEntries = MaxLogEntries,
				Async = Async
			};
        }

		#endregion

		#region CONFIG. SETTINGS

		[ConfigurationProperty(SETTING_VERBOSITY, DefaultValue = DefaultVerbosity, IsRequired = false)]
        [SettingsEditorInfo("Verbosity", "Determines the amount of information that gets written when the system writes to its logs.")]
        [Editor(
            "Renlerio.MPC.WinApps.Common.Editors.Verbosity.Editor, Renlerio.MPC.WinApps.Common", 
            typeof(UITypeEditor))]
        [CommonFavorite]
        public LogVerbosity Verbosity
        {
            // Absent attributes return the declared default, so the cast always receives a value
            // of the property's type.
            get { return (LogVerbosity)this[SETTING_VERBOSITY]; }
            set { this[SETTING_VERBOSITY] = value; }
        }

        [ConfigurationProperty(SETTING_MAXLOGENTRIES, DefaultValue = DefaultMaxLogEntries, IsRequired = false)]
        [IntegerValidator(MinValue = MinMaxLogEntries, MaxValue = MaxMaxLogEntries)]
        [SettingsEditorInfo("Maximum # Log Entries", "Determines the approximate maximum number of log entries that will be written to the logs before the system will begin removing the oldest entries.")]
        public int MaxLogEntries
        {
            get { return (int)this[SETTING_MAXLOGENTRIES]; }
            set { this[SETTING_MAXLOGENTRIES] = value; }
        }

        [ConfigurationProperty(SETTING_ASYNC, DefaultValue = DefaultAsync, IsRequired = false)]
        [SettingsEditorInfo("Asynchronous", "Determines whether logging should occur asynchronously.")]
        public bool Async
        {
            get { return (bool)this[SETTING_ASYNC]; }
            set { this[SETTING_ASYNC] = value; }
        }

		#endregion
	}
}
