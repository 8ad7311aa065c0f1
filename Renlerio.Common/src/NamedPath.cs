/*
 * Resolves the product's data and document root folders, then builds fixed subfolder paths under
 * them. Each root is read from an HKLM registry value, or a default when that value is unusable.
 * It is resolved on first access and cached in a static field, so later registry changes are not
 * seen.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using Microsoft.Win32;

namespace Renlerio.Common
{
	public static class NamedPath
	{
		private static string _docPath;
		private static string _appDataPath;

		[DllImport("shell32.dll", EntryPoint = "SHGetSpecialFolderPath")]
		private static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, [Out] StringBuilder lpszPath, int nFolder, bool fCreate);

		private const string RootKey = @"SOFTWARE\Renlerio";
		/// <summary>
		/// Reads the path from HKLM\SOFTWARE\Renlerio. A missing key, a missing or blank value, or
		/// a folder that does not exist falls back to defaultValue.
		/// </summary>
		private static string resolvePath(string regKeyName, Func<string> defaultValue)
		{
			string getSettingFromRegistry(string keyName)
			{
				using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(RootKey))
				{
					// rk is null when the key is missing, which gives a null path. A value that is
					// not a string makes the cast throw InvalidCastException.
					return (string)rk?.GetValue(keyName);
				}
			}

			string path = getSettingFromRegistry(regKeyName);
			// Only the registry value is checked with Directory.Exists; the default is returned
			// whether or not that folder exists.
			if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path))
				path = defaultValue();

			return path;
		}

		public static string RenlerioAppDataPath
		{
			get
			{
				if (_appDataPath == null)
					_appDataPath = resolvePath("AppDataPath", () => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Renlerio"));

				// The cache keeps the raw string, and GetFullPath normalizes it on every read.
				return Path.GetFullPath(_appDataPath);
			}
		}

		public static string RenlerioDocPath
		{
			get
			{
				if (_docPath == null)
					_docPath = resolvePath("DocPath", () => Path.Combine(getSharedDocPath(), "Renlerio"));

				return Path.GetFullPath(_docPath);
			}
		}

		public static string DefaultLogPath => Path.Combine(RenlerioAppDataPath, "Log");
		/// <summary>
		/// Unlike its neighbours, this path comes from the shared configuration settings, not from
		/// the two cached roots.
		/// </summary>
		public static string ApplicationLogPath => Configuration.SharedSettings.LogPath;
		public static string PublishArchives => Path.Combine(RenlerioDocPath, "PublishArchives");
		public static string DeploymentHistory => Path.Combine(RenlerioAppDataPath, "DeploymentHistory");
		public static string MPCDatabasePath => Path.Combine(RenlerioDocPath, "Databases");
		public static string MPCDefaultSqlRootPath => Path.Combine(MPCDatabasePath, "MSSQL");
		public static string MPCExamplesPath => Path.Combine(RenlerioDocPath, "Examples");

		private static string getSharedDocPath()
		{
			// Demands unmanaged-code permission before the native call; a caller without it gets a
			// SecurityException.
			new SecurityPermission(SecurityPermissionFlag.UnmanagedCode).Demand();

			var sb = new StringBuilder(260);
			// Passing false for fCreate means the folder is not created when it is missing.
			bool fSuccess = SHGetSpecialFolderPath(IntPtr.Zero, sb, 46, false);
			if (!fSuccess)
				throw new Win32Exception(Marshal.GetLastWin32Error());

			return sb.ToString();
		}
	}
}
