/*
 * Defines the save, load and delete operations the settings storage managers implement. It also
 * resolves the settings file name for a type from UserSettingsFileAttribute.
 */
using System;
using System.Reflection;

namespace Renlerio.Common.Utility {
	public abstract class UserSettingsManagerBase {
		public abstract void Save(IUserSettings settings);
		public abstract IUserSettings Load(Type type);
		public abstract IUserSettings Load(Type type, out bool createdNew);
		public abstract void Delete(IUserSettings settings);
		public abstract void DeleteExplicitFile(string filename);

		/// <summary>
		/// Looks first in the assembly that defines the type, then in the entry assembly. When
		/// neither carries the attribute, it throws ArgumentException.
		/// </summary>
		protected static string GetFileName(Type type) {
			// first try; from the same assembly as 'type'?
			string retval = getAssemblyUserSettingsFile(Assembly.GetAssembly(type));

			// second try; use the entry assembly
			if (retval == null) {
				retval = getAssemblyUserSettingsFile(Assembly.GetEntryAssembly());
				if (retval == null) throw new ArgumentException("Unable to resolve the user settings file name.  UserSettingsFileAttribute is undefined.");
			}

			return retval;
		}

		private static string getAssemblyUserSettingsFile(Assembly asm) {
			var genericAttr = asm.GetCustomAttributes(typeof(UserSettingsFileAttribute), false);
			// The attribute allows one use per assembly, so the first match is the only one.
			if (genericAttr == null || genericAttr.Length == 0) return null;
			return ((UserSettingsFileAttribute) genericAttr[0]).SettingsFile;
		}
	}
}
