/*
 * Keeps host-system connection settings (an MS CRM part and an MS NAV part) and persists them as a
 * user settings file under the Renlerio app-data path through UserSettingsFileStorageManager.
 * Instances come only from CreateNew, Load or the shared FactorySettings object. Load never throws
 * and returns a fresh instance if reading fails. Save and Delete turn most failures into a logged
 * false. HostSystemSettingsHelper wraps one instance and passes property reads, writes and Save
 * straight through to it.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

using Renlerio.Common;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.WinApps.Common.Configuration
{
	public sealed class HostSystemSettings : IUserSettings, ICloneable
	{
		/// <summary>
		/// One or more ASCII letters, digits or underscores; IgnoreCase admits upper case, so
		/// "Target_01" matches, while "my-dir" and "" do not.
		/// </summary>
		private const string validFtpNameReStr = @"^[a-z0-9_]+$";
		private static readonly Regex validFtpNameRe = new Regex(validFtpNameReStr, RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
		/// <summary>
		/// A single shared instance; its properties have public setters, so a change made through
		/// it is seen by every caller of FactorySettings.
		/// </summary>
		private static readonly HostSystemSettings _factorySettings = new HostSystemSettings();

		public static HostSystemSettings FactorySettings
		{
			get
			{
				return _factorySettings;
			}
		}

		private const string SettingsDesc = "Host System";

		private MSCrmSystemSettings _mscrmSettings;
		private MSNavSystemSettings _msnavSettings;

		/// <summary>
		/// Constructor (note: intentionally set to private to enforce use of Factory methods in order to load or create new instances)
		/// </summary>
		private HostSystemSettings() { }

		/// <summary>
		/// Creates a new Host System settings object
		/// </summary>
		/// <returns>a new instance</returns>
		public static HostSystemSettings CreateNew()
		{
			return new HostSystemSettings();
		}

		/// <summary>
		/// Loads configuration from User Settings file
		/// </summary>
		/// <returns>instance of configuration object</returns>
		public static HostSystemSettings Load(out bool success)
		{
            HostSystemSettings retVal;
            try
			{
				bool loaded;
				// The storage call returns object, so a wrong stored type fails at this cast and
				// falls into the catch below; success reports only whether an exception was
				// raised.
				retVal = (HostSystemSettings)new UserSettingsFileStorageManager(NamedPath.RenlerioAppDataPath).Load(typeof(HostSystemSettings), out loaded);
				success = true;
            }
            catch (System.Exception ex)
			{
                Renlerio.Common.Utility.Log.WriteException(ex, "Error reading " + SettingsDesc + " User Settings saved defaults.");
				success = false;
				// Any read failure is logged and replaced by a default instance, so callers can
				// carry on with empty CRM and NAV settings.
				retVal = new HostSystemSettings();
			}
			return retVal;
		}

        /// <summary>
        /// Validates the target directory name.
        /// </summary>
        public static bool ValidateTargetDirectory(string targetDir)
        {
            // Regex.IsMatch throws ArgumentNullException for a null argument, so null is not
            // treated as invalid here.
            return (validFtpNameRe.IsMatch(targetDir));
        }

		private static bool save(IUserSettings options)
		{
			bool retVal;
			try
			{
				// DirectoryNotFoundException goes back to the caller while every other exception
				// becomes a logged false; the specific catch has to come before the general one or
				// C# rejects it.
				new UserSettingsFileStorageManager(NamedPath.RenlerioAppDataPath).Save(options);
				retVal = true;
			}
			catch (DirectoryNotFoundException) { throw; }
			catch (Exception ex)
			{
                Renlerio.Common.Utility.Log.WriteException(ex, "Error saving " + SettingsDesc + " User Settings defaults.");
                retVal = false;
			}
			return retVal;
		}

		private static bool delete(IUserSettings options)
		{
			bool retVal;
            try
            {
                // Every exception is logged and reported as false, with none rethrown.
                new UserSettingsFileStorageManager(NamedPath.RenlerioAppDataPath).Delete(options);
                retVal = true;
            }
            catch (Exception ex)
			{
                Renlerio.Common.Utility.Log.WriteException(ex, "Error deleting saved " + SettingsDesc + " User Settings defaults.");
                retVal = false;
			}
			return retVal;
		}

		/// <summary>
		/// These XML element names decide how the file is read back, so renaming them stops
		/// existing saved files from loading into these properties.
		/// </summary>
		[System.Xml.Serialization.XmlElement("mscrm")]
		public MSCrmSystemSettings MSCrmSettings
		{
			get
			{
				// Created on first read, so the getter never returns null, even after null has
				// been assigned.
				if (_mscrmSettings == null)
				{
					_mscrmSettings = new MSCrmSystemSettings();
				}
				return _mscrmSettings;
			}
			set
			{
				_mscrmSettings = value;
			}
		}

		[System.Xml.Serialization.XmlElement("msnav")]
		public MSNavSystemSettings MSNavSettings
		{
			get
			{
				if (_msnavSettings == null)
				{
					_msnavSettings = new MSNavSystemSettings();
				}
				return _msnavSettings;
			}
			set
			{
				_msnavSettings = value;
			}
		}

		#region IUserSettings Members
		public bool IsFactorySettings()
		{
			return false;
		}

		/// <summary>
		/// Save current items to User Settings file
		/// </summary>
		/// <returns>true if successful</returns>
		internal bool Save()
		{
			return save(this);
		}

		/// <summary>
		/// Removes current settings from user settings file
		/// </summary>
		internal bool Delete()
		{
			return delete(this);
		}
		#endregion

		#region ICloneable Members
		object ICloneable.Clone()
		{
			return Clone();
		}

		public HostSystemSettings Clone()
		{
			// MemberwiseClone copies only references, so the clone and the original share the same
			// MSCrm and MSNav objects.
			return (HostSystemSettings)MemberwiseClone();
		}
		#endregion
	}

	public sealed class HostSystemSettingsHelper
	{
		private readonly HostSystemSettings _settings;

		/// <summary>
		/// The instance is stored without a copy or a null check; a null argument surfaces as
		/// NullReferenceException on first use.
		/// </summary>
		public HostSystemSettingsHelper(HostSystemSettings settings)
		{
			_settings = settings;
		}

		public MSCrmSystemSettings MSCrmSettings
		{
			get
			{
				return _settings.MSCrmSettings;
			}
			set
			{
				_settings.MSCrmSettings = value;
			}
		}

		public MSNavSystemSettings MSNavSettings
		{
			get
			{
				return _settings.MSNavSettings;
			}
			set
			{
				_settings.MSNavSettings = value;
			}
		}

		public void Save()
		{
			// The bool result is dropped, so failures other than DirectoryNotFoundException show
			// up only in the log.
			_settings.Save();
		}
	}
}
