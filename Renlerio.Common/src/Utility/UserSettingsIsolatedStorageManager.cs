/*
 * Keeps user settings objects as XML files in the per-user, per-assembly isolated store, using the
 * file name the base class reads from the assembly attribute. Each operation opens and disposes
 * its own store handle. Reads treat a missing or empty file as absent; after a missing file, or
 * after a delete, the store itself is removed once it holds no files. Other read errors are logged
 * and yield null or default settings.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Xml.Serialization;

namespace Renlerio.Common.Utility {
	public sealed class UserSettingsIsolatedStorageManager : UserSettingsManagerBase {
		#region UserSettingsManager overrides

		public override void Save(IUserSettings settings) {
			Type type = settings.GetType();
			using (IsolatedStorageFile file = getIsolatedStore())
			using (IsolatedStorageFileStream fs = new IsolatedStorageFileStream(GetFileName(type), FileMode.OpenOrCreate,
				FileAccess.Write, FileShare.None,
				file)) {
				XmlSerializer serializer = new XmlSerializer(type, string.Empty);
				serializer.Serialize(fs, settings);
				// OpenOrCreate does not truncate, so this cuts off any bytes left from a longer
				// earlier file.
				fs.SetLength(fs.Position);
			}
		}

		public override IUserSettings Load(Type type) {
			IUserSettings retval = null;
			using (IsolatedStorageFile file = getIsolatedStore()) {
				try {
					string filename = GetFileName(type);
					using (IsolatedStorageFileStream fs = new IsolatedStorageFileStream(filename, FileMode.Open,
						FileAccess.Read, FileShare.Read, file)) {
						// Sends an empty file into the FileNotFoundException branch, which returns
						// null and tidies the store.
						if (fs.Length == 0) throw new FileNotFoundException();
						var serializer = new XmlSerializer(type, string.Empty);
						retval = (IUserSettings) serializer.Deserialize(fs);
					}
				} catch (FileNotFoundException) {
					// do nothing; returning null
					clearStoreIfEmpty(file);
				} catch (Exception ex) {
					Log.WriteException(ex, "Error reading settings from file; returning NULL.");
				}
				return retval;
			}
		}

		/// <summary>
		/// Unlike the other Load, a read failure still produces settings: a new instance from the
		/// type's parameterless constructor, with createdNew set to true.
		/// </summary>
		public override IUserSettings Load(Type type, out bool createdNew) {
			IUserSettings retval;
			using (IsolatedStorageFile file = getIsolatedStore()) {
				try {
					using (IsolatedStorageFileStream fs = new IsolatedStorageFileStream(GetFileName(type), FileMode.Open,
						FileAccess.Read, FileShare.Read, file)) {
						if (fs.Length == 0) throw new FileNotFoundException();
						var serializer = new XmlSerializer(type, string.Empty);
						retval = (IUserSettings) serializer.Deserialize(fs);
						createdNew = false;
					}
				} catch (FileNotFoundException) {
					retval = createDefaultSettings(type);
					createdNew = true;
					clearStoreIfEmpty(file);
				} catch (Exception ex) {
					Log.WriteException(ex, "Error reading settings from file; default settings will be used.");
					retval = createDefaultSettings(type);
					createdNew = true;
				}
				return retval;
			}
		}

		public override void Delete(IUserSettings settings) {
			Type type = settings.GetType();
			deleteSettingsFile(GetFileName(type));
		}

		public override void DeleteExplicitFile(string filename) {
			deleteSettingsFile(filename);
		}

		private static void deleteSettingsFile(string fileName) {
			using (IsolatedStorageFile file = getIsolatedStore()) {
				// Passing the name as a search pattern checks that the file exists, so deleting an
				// absent file is skipped. The store is then removed if nothing remains.
				if (file.GetFileNames(fileName).Length != 0) file.DeleteFile(fileName);
				clearStoreIfEmpty(file);
			}
		}

		private static IUserSettings createDefaultSettings(Type type) {
			ConstructorInfo cInfo = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
			IUserSettings settings = (IUserSettings) cInfo.Invoke(null);
			return settings;
		}

		private static void clearStoreIfEmpty(IsolatedStorageFile store) {
			// Counts files matching *.*; when none match, Remove deletes the store itself, and the
			// next getIsolatedStore call obtains it again.
			if (store.GetFileNames("*.*").Length == 0) {
				store.Remove();
			}
		}

		private static IsolatedStorageFile getIsolatedStore() {
			// The User and Assembly scopes give one store per user and per assembly.
			return IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
		}

		#endregion
	}
}
