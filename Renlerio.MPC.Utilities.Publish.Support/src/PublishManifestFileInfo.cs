using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Renlerio.MPC.Utilities.Publish.Support
{
	/// <summary>
	/// One staged file of a publish manifest: its name in the staging folder, the name shown in
	/// publish messages, and whether the source file was found when it was staged.
	/// </summary>
	[DebuggerDisplay("{Name}")]
	public class PublishManifestFileInfo
	{
		/// <summary>
		/// The friendly name is the file name itself.
		/// </summary>
		internal PublishManifestFileInfo(string name, bool exists)
			: this(name, name, exists)
		{
		}

		internal PublishManifestFileInfo(string name, string friendlyName, bool exists)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			this.Name			= name;
			this.FriendlyName	= friendlyName ?? name;
			this.FileExists		= exists;
		}

		/// <summary>
		/// Stagers rewrite it to the target file name once the file is copied.
		/// </summary>
		public string Name
				{ get; internal set; }

		public string FriendlyName
				{ get; private set; }

		/// <summary>
		/// False when the source was missing at staging time; such entries are listed but not
		/// archived or published.
		/// </summary>
		public bool FileExists
				{ get; internal set; }
	}

	/// <summary>
	/// A staged table file with its row count, size, write time and the scripts that run with it.
	/// </summary>
	public sealed class PublishManifestTableInfo : PublishManifestFileInfo
	{
		internal PublishManifestTableInfo(string name, string friendlyName, int rowCount, int length, DateTime lastModifiedTime, List<PublishManifestTableScript> scripts)
			: base(name, friendlyName, true)
		{
			this.RowCount			= rowCount;
			this.Length				= length;
			this.LastModifiedTime	= lastModifiedTime;
			this.AttachedScripts	= scripts;
		}

		public int RowCount
				{ get; private set; }

		public int Length
				{ get; private set; }

		public DateTime LastModifiedTime
				{ get; private set; }

		/// <summary>
		/// Null until a script is attached.
		/// </summary>
		public List<PublishManifestTableScript> AttachedScripts
				{ get; private set; }

		/// <summary>
		/// Appends after the scripts already attached, so attach order is kept.
		/// </summary>
		internal void AttachScripts(List<PublishManifestTableScript> scripts)
		{
			if (scripts == null)
				return;

			if (this.AttachedScripts == null)
				this.AttachedScripts = new List<PublishManifestTableScript>();

			this.AttachedScripts.AddRange(scripts);
		}
	}

	/// <summary>
	/// Binary contents of one record's field, staged as a file and written back into that field
	/// on publish.
	/// </summary>
	public sealed class PublishManifestBinaryInfo : PublishManifestFileInfo
	{
		public enum BinarySourceType
		{
			Unknown,
			Database
		}

		internal PublishManifestBinaryInfo(string friendlyName, string recordId, string fileName, string tableName, string keyFieldName, string fieldName, bool forInsert)
			: base(fileName, friendlyName, true)
		{
			this.SourceType		= BinarySourceType.Database;
			this.RecordId		= recordId;
			this.TableName		= tableName;
			this.KeyFieldName	= keyFieldName;
			this.FieldName		= fieldName;
			this.ForInsert		= forInsert;
		}

		public BinarySourceType SourceType
				{ get; private set; }

		/// <summary>
		/// The staged file name; the same as Name.
		/// </summary>
		public string FileName
				{ get { return this.Name; } }

		public string RecordId
				{ get; private set; }

		public string TableName
				{ get; private set; }

		public string KeyFieldName
				{ get; private set; }

		public string FieldName
				{ get; private set; }

		public bool ForInsert
				{ get; private set; }
	}

	/// <summary>
	/// A file built at staging time for the server, such as a pre-compiled series property sheet.
	/// </summary>
	public sealed class PublishManifestServerBinaryFileInfo : PublishManifestFileInfo
	{
		public enum ServerFileType
		{
			None,
			PreCompiledPropSheet
		}

		internal PublishManifestServerBinaryFileInfo(string fileName, string friendlyName, ServerFileType fileType)
			: base(fileName, friendlyName, true)
		{
			this.FileType = fileType;
		}

		public ServerFileType FileType
				{ get; private set; }
	}
}
