/*
 * Finds a configuration file from the AppConfigurationAttribute on an assembly, then either points
 * the current AppDomain at it or edits settings inside an existing file. InitConfiguration and
 * ConfigurationFilePath resolve the calling assembly and read its attribute's FileName.
 * InitConfiguration then stores that path as the domain's APP_CONFIG_FILE. UpdateConfigSettings
 * loads a file, lets SettingsUpdated change node texts, and writes the file back only if something
 * changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Text;
using Renlerio.Common.Utility;
using Renlerio.Common.Xml;
using System.Xml;
using Renlerio.Core.Utility.Xml;

namespace Renlerio.Common.Configuration
{
	public static class ConfigUtil
	{
		public const string ConfigFileVersion = "8.0.0.3";

		#region Public Methods

		/// <summary>
		/// Initializes the configuration for the calling assembly.
		/// </summary>
		public static void InitConfiguration()
		{
			// The attribute is looked up on the assembly that called this method, so the call must
			// come from code in the assembly carrying AppConfigurationAttribute.
			initConfiguration(Assembly.GetCallingAssembly());
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the configuration file path for the calling assembly.
		/// </summary>
		public static string ConfigurationFilePath
		{
			get { return getConfigurationFilePath(Assembly.GetCallingAssembly()); }
		}

		/// <summary>
		/// Updates the configuration of the provided file with the provided settings.
		/// </summary>
		/// <param name="configFilePath">The configuration file to udpate.</param>
		/// <param name="settings">An enumeration of settings to be upated.</param>
		/// <exception cref="System.ApplicationException">
		/// The System.Xml.XmlDocument is not correct in some way.
		/// </exception>
		public static void UpdateConfigSettings(string configFilePath, IEnumerable<ConfigSetting> settings)
		{
			if (!File.Exists(configFilePath))
				throw new FileNotFoundException("Unable to update config settings.", configFilePath);

			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(configFilePath);

				// When no value differs, the file is not rewritten at all.
				if (!SettingsUpdated(settings, doc, configFilePath))
					return;

				// The file is rewritten in the encoding that GetEncoding reports for the loaded
				// document.
				string encoding = doc.GetEncoding();

				XmlCommon.WriteXmlToFile(configFilePath, doc, Encoding.GetEncoding(encoding));
			}
			catch (XmlException e)
			{
				throw new ApplicationException("Unable to parse the XML document.", e);
			}
			catch (UnauthorizedAccessException e)
			{
				throw new ApplicationException("Unauthorized attempt to access configuration file.", e);
			}
		}

		/// <summary>
		/// Returns true when at least one node's text was changed. Settings whose SectionXPath
		/// matches no node are logged and skipped, so a wrong path does not stop the remaining
		/// settings.
		/// </summary>
		internal static bool SettingsUpdated(IEnumerable<ConfigSetting> settings, XmlDocument doc, string filePath)
		{
			bool retVal = false;

			foreach (var setting in settings)
			{
				string sectionXpath = setting.SectionXPath;
				string name = setting.Name;
				string newValue = setting.Value;

				if (!doc.NodeExists(sectionXpath))
				{
					Log.WriteDiagIf(1,
						() => string.Format("The section \"{0}\" does not exist in \"{1}\".", sectionXpath, filePath)
						);
					continue;
				}

				XmlNode settingsNode = doc.SelectSingleNode(sectionXpath);

				XmlNode settingNode = XmlDocumentCommon.GetNode(settingsNode, name, name);

				// Only a differing value counts, so writing a setting with its current value
				// leaves retVal false.
				if (settingNode.InnerText != newValue)
				{
					updateValue(settingNode, newValue);
					retVal = true;
				}
			}

			return retVal;
		}

		private static void updateValue(XmlNode node, string value)
		{
			node.InnerText = value;
		}

		#endregion

		#region Private Methods

		private static void initConfiguration(Assembly asm)
		{
			string configFilePath = getConfigurationFilePath(asm);
			if (configFilePath != null)
			{
				// Demand throws when a caller lacks ControlAppDomain permission, before the domain
				// data is changed.
				var p = new SecurityPermission(SecurityPermissionFlag.ControlAppDomain);
				p.Demand();

				AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", configFilePath);
			}
		}

		private static string getConfigurationFilePath(Assembly asm)
		{
			// With no attribute the result is null and initConfiguration leaves the domain
			// unchanged. With one, FileName may throw when the registry names a file that does not
			// exist.
			object[] attributes = asm.GetCustomAttributes(typeof(AppConfigurationAttribute), false);
			string retVal = null;

			// if we have the attribute, proceed with logic
			if (attributes.Length > 0)
			{
				AppConfigurationAttribute attribute = (AppConfigurationAttribute)attributes[0];
				retVal = attribute.FileName;
			}

			return retVal;
		}

		#endregion
	}

	/// <summary>
	/// One update target: SectionXPath selects the parent node, Name the setting node under it, and
	/// Value the new inner text.
	/// </summary>
	public sealed class ConfigSetting
	{
		public string SectionXPath { get; set; }
		public string Name { get; set; }
		public string Value { get; set; }
	}
}
