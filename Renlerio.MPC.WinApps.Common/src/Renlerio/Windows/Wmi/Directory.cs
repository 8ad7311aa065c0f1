/*
 * Wraps WMI Win32_Directory objects in read-only typed properties, and queries one directory by
 * full name or the subdirectories of a directory on a local or remote computer. Each query
 * connects through WmiHelper.ConnectToScope with an optional credential prompt and runs a WQL
 * SELECT. The results are wrapped in DirectoryCollection, whose enumerator and CopyTo turn each
 * raw ManagementObject into a Directory on access. Value-typed properties come in pairs: an
 * IsXNull check, and a getter that returns false, zero, None or DateTime.MinValue when the value
 * is absent.
 */
namespace Renlerio.Windows.Wmi
{
	using System;
	using System.Management;
	using System.Collections;
	
	public sealed class Directory 
	{
		private readonly ManagementBaseObject _curr;
		
		/// <summary>
		/// Reached only from the collection and enumerator below; WmiHelper.IsClassType rejects any
		/// object of another WMI class with ArgumentException.
		/// </summary>
		private Directory(ManagementBaseObject obj)
		{
			if (!WmiHelper.IsClassType(obj, "Win32_Directory"))
				throw new ArgumentException("Invalid class type");

			_curr = obj;
		}

		#region DirectoryCollection
		
		public class DirectoryCollection : WmiCollectionBase
		{
			public DirectoryCollection(ManagementObjectCollection col) : base(col)
			{}

			public override IEnumerator GetEnumerator()
			{
				// Wraps the searcher's enumerator so that iterating with foreach yields Directory
				// objects instead of raw ManagementObjects.
				return new DirectoryEnumerator(col.GetEnumerator());
			}

			public override void CopyTo(Array array, int index)
			{
				// The raw objects are copied first, then each slot is overwritten in place, so the
				// array's element type must accept both ManagementObject and Directory, such as
				// object[]; with index 2 and three results, slots 2, 3 and 4 are rewritten.
				col.CopyTo(array, index);
				for (int i = index; i < index + col.Count; i++)
					array.SetValue(new Directory((ManagementObject)array.GetValue(i)), i);
			}

			public class DirectoryEnumerator : WmiEnumeratorBase
			{
				public DirectoryEnumerator(ManagementObjectCollection.ManagementObjectEnumerator e) : base(e)
				{}

				public override object Current
				{
					// A new wrapper is built on every read, so two reads of Current give two
					// distinct Directory instances over the same object.
					get { return new Directory((ManagementObject)enumerator.Current); }
				}
			}
		}
		#endregion

		#region Class Member Declarations
		public bool IsAccessMaskNull
		{
			get { return _curr["AccessMask"] == null ; }
		}
		public AccessMasks AccessMask
		{
			get
			{
				object o = _curr["AccessMask"];
				// An absent mask reads as None, which matches a real empty mask; check
				// IsAccessMaskNull to tell them apart.
				if ((o == null))
				    return AccessMasks.None;
				return (AccessMasks)o;
			}
		}

		public bool IsArchiveNull
		{
			get { return _curr["Archive"] == null ; }
		}
		public bool Archive
		{
			get
			{
				object o = _curr["Archive"];
				// Absent reads as false, which cannot be told from a real false without
				// IsArchiveNull; the other boolean getters below follow the same rule.
				return (o == null) ? false:(bool)o;
			}
		}

		public string Caption
		{
			get{ return (string)_curr["Caption"];}
		}

		public bool IsCompressedNull
		{
			get { return _curr["Compressed"] == null ; }
		}
		public bool Compressed
		{
			get
			{
				object o = _curr["Compressed"];
				return (o == null) ? false:(bool)o;
			}
		}

		public string CompressionMethod
		{
			get{ return (string)_curr["CompressionMethod"];}
		}

		public string CreationClassName
		{
			get{ return (string)_curr["CreationClassName"];}
		}

		public bool IsCreationDateNull
		{
			get { return _curr["CreationDate"] == null ; }
		}
		public System.DateTime CreationDate
		{
			get
			{
				object o = _curr["CreationDate"];
				// The raw WMI value is a string, converted by WmiHelper.ToDateTime; absence gives
				// DateTime.MinValue, and the other date getters work the same way.
				if ((o == null)) return global::System.DateTime.MinValue;
				return WmiHelper.ToDateTime((string)o);
			}
		}

		public string CSCreationClassName
		{
			get{ return (string)_curr["CSCreationClassName"];}
		}

		public string CSName
		{
			get{ return (string)_curr["CSName"];}
		}

		public string Description
		{
			get{ return (string)_curr["Description"];}
		}

		public string Drive
		{
			get{ return (string)_curr["Drive"];}
		}

		public string EightDotThreeFileName
		{
			get{ return (string)_curr["EightDotThreeFileName"];}
		}

		public bool IsEncryptedNull
		{
			get { return _curr["Encrypted"] == null ; }
		}
		public bool Encrypted
		{
			get
			{
				object o = _curr["Encrypted"];
				return (o == null) ? false:(bool)o;
			}
		}

		public string EncryptionMethod
		{
			get{ return (string)_curr["EncryptionMethod"];}
		}

		public string Extension
		{
			get{ return (string)_curr["Extension"];}
		}

		public string FileName
		{
			get{ return (string)_curr["FileName"];}
		}

		public bool IsFileSizeNull
		{
			get { return _curr["FileSize"] == null ; }
		}
		[CLSCompliant(false)]
		public ulong FileSize
		{
			get
			{
				object o = _curr["FileSize"];
				// Zero here can mean either an empty size or an absent value; IsFileSizeNull
				// separates the two.
				if ((o == null)) return 0;
				return (ulong)o;
			}
		}

		public string FileType
		{
			get{ return (string)_curr["FileType"];}
		}

		public string FSCreationClassName
		{
			get{ return (string)_curr["FSCreationClassName"];}
		}

		public string FSName
		{
			get{ return (string)_curr["FSName"];}
		}

		public bool IsHiddenNull
		{
			get { return _curr["Hidden"] == null ; }
		}
		public bool Hidden
		{
			get
			{
				object o = _curr["Hidden"];
				return (o == null) ? false:(bool)o;
			}
		}

		public bool IsInstallDateNull
		{
			get { return _curr["InstallDate"] == null ; }
		}
		public System.DateTime InstallDate
		{
			get
			{
				object o = _curr["InstallDate"];
				if ((o == null)) return global::System.DateTime.MinValue;
				return WmiHelper.ToDateTime((string)o);
			}
		}

		public bool IsInUseCountNull
		{
			get { return _curr["InUseCount"] == null ; }
		}
		[CLSCompliant(false)]
		public ulong InUseCount
		{
			get
			{
				object o = _curr["InUseCount"];
				if ((o == null)) return 0;
				return (ulong)o;
			}
		}

		public bool IsLastAccessedNull
		{
			get { return _curr["LastAccessed"] == null ; }
		}
		public System.DateTime LastAccessed
		{
			get
			{
				object o = _curr["LastAccessed"];
				if ((o == null)) return global::System.DateTime.MinValue;
				return WmiHelper.ToDateTime((string)o);
			}
		}

		public bool IsLastModifiedNull
		{
			get { return _curr["LastModified"] == null ; }
		}
		public System.DateTime LastModified
		{
			get
			{
				object o = _curr["LastModified"];
				if ((o == null)) return global::System.DateTime.MinValue;
				return WmiHelper.ToDateTime((string)o);
			}
		}

		public string Name
		{
			get{ return (string)_curr["Name"];}
		}

		public string Path
		{
			get{ return (string)_curr["Path"];}
		}

		public bool IsReadableNull
		{
			get { return _curr["Readable"] == null ; }
		}
		public bool Readable
		{
			get
			{
				object o = _curr["Readable"];
				return (o == null) ? false:(bool)o;
			}
		}

		public string Status
		{
			get{ return (string)_curr["Status"];}
		}

		public bool IsSystemNull
		{
			get { return _curr["System"] == null ; }
		}
		public bool System
		{
			get
			{
				object o = _curr["System"];
				return (o == null) ? false:(bool)o;
			}
		}

		public bool IsWriteableNull
		{
			get { return _curr["Writeable"] == null ; }
		}
		public bool Writeable
		{
			get
			{
				object o = _curr["Writeable"];
				return (o == null) ? false:(bool)o;
			}
		}

		#endregion


#region Exec Annotated Methods

		public static DirectoryCollection GetSubDirectories(string computerName, string directory)
		{
			return Directory.GetSubDirectories(computerName, directory, null);
		}

		public static DirectoryCollection GetSubDirectories(string computerName, string directory, WmiCredentialPrompt prompt)
		{
			// Returns null, not an empty collection, for input shorter than two characters, so
			// callers must handle null both here and for a failed connection.
			if (directory.Length < 2)    // must be at least d: 
				return null;

            // For "C:\Windows\System32", drive is "C:" and path becomes "\\Windows\\System32", so
            // the query asks for Path='\\Windows\\System32\\', which WQL reads as
            // \Windows\System32\; for "C:" alone path is empty and the query asks for the root,
            // Path='\\'.
            string drive = directory.Substring(0, 2).Replace(@"\", @"\\").Replace(@"'", @"\'"); // first two chars should be the drive letter X:

			// the rest is the path
			// escape the backslashes and tick marks 
            string path = directory.Substring(2).Replace(@"\", @"\\").Replace(@"'", @"\'");

			// directories use the pattern d:\\path\\ 
			string query = @"SELECT * FROM Win32_Directory WHERE Drive='" + drive + @"' AND Path='" + path + @"\\'";

			// create the management scope
			ManagementScope scope = WmiHelper.ConnectToScope(computerName, prompt);
			// ConnectToScope returning null ends the lookup before any query is run.
			if ( scope == null ) return null;

			// null if the credential prompt is cancelled

			// execute the query
			ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, new SelectQuery(query));

			// return the collection
			return new DirectoryCollection(searcher.Get());
		}

		public static Directory GetDirectory(string computerName, string directory)
		{
			return GetDirectory(computerName, directory, null);
		}

		public static Directory GetDirectory(string computerName, string directory, WmiCredentialPrompt prompt)
		{
			// escape the backslashes and tick marks to not trip up the query
            directory  = directory.Replace(@"\", @"\\").Replace(@"'", @"\'");

			// directories use the pattern d:\\path\\ 
            string query = @"SELECT * FROM Win32_Directory WHERE Name='" + directory + "'";

			// create the management scope
			ManagementScope scope = WmiHelper.ConnectToScope(computerName, prompt);
			if (scope == null) 
				return null; // null if the credential prompt is cancelled or invalid creds

		    // execute the query
			ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, new SelectQuery(query));

			DirectoryCollection dirs = new DirectoryCollection(searcher.Get());
			// The cast holds because DirectoryCollection.GetEnumerator returns a
			// DirectoryEnumerator.
			DirectoryCollection.DirectoryEnumerator e = (DirectoryCollection.DirectoryEnumerator)dirs.GetEnumerator();
			// No match gives null; when several objects match, only the first one enumerated is
			// returned.
			if (!e.MoveNext()) 
				return null;
			
			return (Directory)e.Current;
		}

#endregion
	}


}
