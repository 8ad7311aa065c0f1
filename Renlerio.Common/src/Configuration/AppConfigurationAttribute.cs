using System;
using System.IO;
using System.Security;
using Microsoft.Win32;

namespace Renlerio.Common.Configuration
{
	/// <summary>
	/// Assembly-level marker that ConfigUtil reads to redirect the AppDomain to a config file named
	/// in the registry.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
	public sealed class AppConfigurationAttribute : Attribute
	{
		private const string RootKey = "SOFTWARE\\Renlerio\\MPC\\ApplicationKeys";

		#region Constructor

		public AppConfigurationAttribute(string regKeyName)
		{
			RegKeyName = regKeyName;
			Required = true;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets a value indicating whether or not the correct
		/// configuration file must be used.
		/// </summary>
		public bool Required { get; set; }

		public string RegKeyName { get; private set; }

		/// <summary>
		/// Gets the full name of the configuration file to use, if
		/// overridden in the Windows Registry.
		/// </summary>
		public string FileName
		{
			get { return getFileName(); }
		}

		#endregion

		#region Private Member Methods

		/// <summary>
		/// Lookup order: the per-application value under RootKey, then "DefaultConfigPath", then
		/// Renlerio.config in the documents path.
		/// </summary>
		private string getFileName()
		{
			if (string.IsNullOrEmpty(RegKeyName))
				throw new ArgumentException("Invalid configuration key specification.");

			string fileName = null;

			var rootKey = Registry.LocalMachine.OpenSubKey(RootKey);
			// With no registry root and Required false, null is returned and the default config
			// file stays in use.
			if (rootKey == null)
			{
				if (Required)
					return Path.Combine(NamedPath.RenlerioDocPath, "Renlerio.config");

				// no error if not required to look a particular place
				// otherwise fileName will be null
			}
			else
			{
				fileName = (string)rootKey.GetValue(RegKeyName, null);
				if (string.IsNullOrEmpty(fileName))
					fileName = (string)rootKey.GetValue("DefaultConfigPath", null);

				if (string.IsNullOrEmpty(fileName))
					return Path.Combine(NamedPath.RenlerioDocPath, "Renlerio.config");

				// Registry values may hold %VARIABLES%, which are expanded before the existence
				// check.
				fileName = Environment.ExpandEnvironmentVariables(fileName);

				// A configured path that does not exist throws instead of falling back to the
				// default file.
				if (!File.Exists(fileName))
					throw new ArgumentException(string.Format("Invalid configuration file specification of '{0}'.", fileName));
			}

			return fileName;
		}

		#endregion
	}
}
