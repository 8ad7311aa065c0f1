/*
 * Assembly attribute naming the file in which the settings managers store a settings type's XML.
 */
using System;

namespace Renlerio.Common.Utility {
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
	public sealed class UserSettingsFileAttribute : Attribute {
		public UserSettingsFileAttribute(string settingsFile) {
			this.SettingsFile = settingsFile;
		}

		public string SettingsFile { get; private set; }
	}
}
