/*
 * Stores user settings objects as XML files in a directory, one file per settings type, using the
 * file name the base class reads from the assembly attribute. Save creates the directory when
 * needed and overwrites the file. The Load overloads treat a missing file, an empty file or a
 * missing directory as absent and return null or fresh defaults; other read errors are logged.
 * Environment variables in the combined path, written as %NAME%, are expanded.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace Renlerio.Common.Utility {
	public sealed class UserSettingsFileStorageManager : UserSettingsManagerBase {
		private readonly string _storageDir;

		public UserSettingsFileStorageManager(string storageDirectory) {
			_storageDir = storageDirectory;
		}

		#region UserSettingsManager overrides

		public override void Save(IUserSettings settings) {
			Type type = settings.GetType();
			string fname = getFullFileName(type);
			checkTargetDir(Path.GetDirectoryName(fname));
			// OpenOrCreate keeps any old bytes past the new end, so SetLength cuts the file at the
			// end of the written XML. Without it, a shorter document would leave the tail of the
			// previous one behind.
			using (FileStream fs = new FileStream(fname, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None)) {
				XmlSerializer serializer = new XmlSerializer(type, string.Empty);
				serializer.Serialize(fs, settings);
				fs.SetLength(fs.Position);
			}
		}

		/// <summary>
		/// Any creation failure is rethrown as DirectoryNotFoundException, keeping the original as
		/// the inner exception.
		/// </summary>
		private static void checkTargetDir(string dir) {
			if (!Directory.Exists(dir)) {
				try { Directory.CreateDirectory(dir); } catch (Exception ex) {
					throw new DirectoryNotFoundException("Settings directory doesn't exist and unable to create it.", ex);
				}
			}
		}

		public override IUserSettings Load(Type type) {
			IUserSettings retval = null;
			try {
				using (FileStream fs = new FileStream(getFullFileName(type), FileMode.Open, FileAccess.Read, FileShare.Read)) {
					// An empty file is handled like a missing one, so it yields null here instead
					// of a deserialization error.
					if (fs.Length == 0) throw new FileNotFoundException();
					var serializer = new XmlSerializer(type, string.Empty);
					retval = (IUserSettings) serializer.Deserialize(fs);
				}
			} catch (FileNotFoundException) {
				// do nothing; returning null
			} catch (DirectoryNotFoundException) {
				// do nothing; returning null
			} catch (Exception ex) {
				Log.WriteException(ex, "Error reading settings from file; returning NULL.");
			}
			return retval;
		}

		/// <summary>
		/// On any read failure, this returns a new instance built by the type's parameterless
		/// constructor and sets createdNew to true, telling the caller nothing was read from disk.
		/// </summary>
		public override IUserSettings Load(Type type, out bool createdNew) {
			IUserSettings retval;
			try {
				using (FileStream fs = new FileStream(getFullFileName(type), FileMode.Open, FileAccess.Read, FileShare.Read)) {
					if (fs.Length == 0) throw new FileNotFoundException();
					var serializer = new XmlSerializer(type, string.Empty);
					retval = (IUserSettings) serializer.Deserialize(fs);
					createdNew = false;
				}
			} catch (FileNotFoundException) {
				retval = createDefaultSettings(type);
				createdNew = true;
			} catch (DirectoryNotFoundException) {
				retval = createDefaultSettings(type);
				createdNew = true;
			} catch (Exception ex) {
				Log.WriteException(ex, "Error reading settings from file; default settings will be used.");
				retval = createDefaultSettings(type);
				createdNew = true;
			}
			return retval;
		}

		/// <summary>
		/// Looks up the parameterless constructor whether it is public or not, so settings types
		/// can keep it non-public.
		/// </summary>
		private static IUserSettings createDefaultSettings(Type type) {
			ConstructorInfo cInfo = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
			IUserSettings settings = (IUserSettings) cInfo.Invoke(null);
			return settings;
		}

		public override void DeleteExplicitFile(string filename) {
			File.Delete(getFullFileName(filename));
		}

		public override void Delete(IUserSettings settings) {
			Type type = settings.GetType();
			File.Delete(getFullFileName(type));
		}

		/// <summary>
		/// Used with a caller-given name instead of the file name from the attribute.
		/// </summary>
		private string getFullFileName(string filename) {
			return Environment.ExpandEnvironmentVariables(Path.Combine(_storageDir, filename));
		}

		private string getFullFileName(Type type) {
			return Environment.ExpandEnvironmentVariables(Path.Combine(_storageDir, GetFileName(type)));
		}

		#endregion
	}
}
