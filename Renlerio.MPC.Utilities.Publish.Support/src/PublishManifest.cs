/*
 * Holds the inventory of a publish set (tables, auth tables, images, composition files, templates,
 * binaries and server binary files) together with its target, series list, exclude and selective
 * options and source identity, and converts it to and from a publishManifest XML document. Code in
 * the assembly fills one through the constructor and the internal Add methods, or combines several
 * with Merge; CreateManifestDocument then writes every section with a selectedForPublish flag.
 * LoadFromFile and both LoadFromXml overloads parse such a document back, passing each node to a
 * static reader that calls the matching Add method, and rebuild IncludeOptions from the section
 * flags. Each category list stays null until its first item arrives, so the Enum methods and Count
 * properties treat null as empty.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using Renlerio.Common;
using Renlerio.Common.Utility;
using Renlerio.Common.Xml;
using Renlerio.MPC.Utilities.Publish.Support.IdLists;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;
using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace Renlerio.MPC.Utilities.Publish.Support
{
	/// <summary>
	/// Outside the assembly the instance can change only through AttachTableScripts; everything
	/// else public is loading, enumeration, counts and read-only properties.
	/// </summary>
	public sealed class PublishManifest
	{
		public const string FileName = "PublishManifest.xml";
		/// <summary>
		/// The declaration names UTF-8 and the encoder below is built without a byte order mark, so
		/// text written with PublishManifestXmlFileEncoding starts directly with the XML
		/// declaration.
		/// </summary>
		public const string PublishManifestXmlEncodingName = "UTF-8";
		readonly Encoding	_publishManifestXmlFileEncoding = new UTF8Encoding(false);

		/// <summary>
		/// Each category list is created on demand by its Add method or by Merge; null means the
		/// category has no entries.
		/// </summary>
		List<PublishManifestFileInfo> _images;
		List<PublishManifestFileInfo> _imagingFiles;
		List<PublishManifestFileInfo> _templates;
		List<PublishManifestTableInfo> _tables;
		List<PublishManifestTableInfo> _authTables;
		List<PublishManifestBinaryInfo> _binaries;
		List<PublishManifestServerBinaryFileInfo> _serverBinaryFiles;

		#region constructors

		/// <summary>
		/// IncludeOptions starts as None; LoadFromXml ORs in one flag per selected section and
		/// Merge assigns it outright, so a manifest built only through this constructor reports
		/// nothing selected.
		/// </summary>
		internal PublishManifest(PublishSetTargetInfo targetInfo, SeriesIdListData seriesIdList, ExcludePublishOptions excludePublishOptions, SelectivePublishOptions selectivePublishOptions, PublishSourceIdentifier sourceIdent)
		{
			this.TargetInfo						= targetInfo;

			this.SeriesIdList					= seriesIdList;
			this.ExcludePublishOptions			= excludePublishOptions;
			this.SelectivePublishOptions		= selectivePublishOptions;
			this.SourceIdentifier				= sourceIdent;

			this.IncludeOptions					= PublishInclude.None;
		}

		#endregion // constructors

		public Encoding PublishManifestXmlFileEncoding
				{ get { return _publishManifestXmlFileEncoding; } }

		/// <summary>
		/// Replaced as a whole by SetTargetDbVersion rather than changed in place.
		/// </summary>
		public PublishSetTargetInfo TargetInfo
				{ get; private set; }

		public SeriesIdListData SeriesIdList
				{ get; private set; }

		public PublishSourceIdentifier SourceIdentifier
				{ get; private set; }

		public PublishInclude IncludeOptions
				{ get; private set; }

		public ExcludePublishOptions ExcludePublishOptions
				{ get; private set; }

		public SelectivePublishOptions SelectivePublishOptions
				{ get; private set; }

		/// <summary>
		/// Appends without any duplicate check, as do the other Add methods except AddTable.
		/// </summary>
		internal void AddImage(PublishManifestFileInfo file)
		{
			if (_images == null)
				_images = new List<PublishManifestFileInfo>();

			_images.Add(file);
		}

		internal void AddCompositingFile(PublishManifestFileInfo file)
		{
			if (_imagingFiles == null)
				_imagingFiles = new List<PublishManifestFileInfo>();

			_imagingFiles.Add(file);
		}

		internal void AddTemplate(PublishManifestFileInfo file)
		{
			if (_templates == null)
				_templates = new List<PublishManifestFileInfo>();

			_templates.Add(file);
		}

		/// <summary>
		/// The list is created before the duplicate check so that a first table always lands in it.
		/// </summary>
		internal void AddTable(PublishManifestTableInfo table)
		{
			if (_tables == null)
				_tables = new List<PublishManifestTableInfo>();
				
			// A table whose FriendlyName matches an existing one under AreEqual is ignored, so the
			// first entry for a name wins; adding Orders twice leaves TableCount at 1. Merge
			// copies lists directly and does not pass through this check.
			if (_tables.Any(x => x.FriendlyName.AreEqual(table.FriendlyName)))
				return;

			_tables.Add(table);
		}

		internal void AddAuthTable(PublishManifestTableInfo authTable)
		{
			if (_authTables == null)
				_authTables = new List<PublishManifestTableInfo>();

			_authTables.Add(authTable);
		}

		internal void AddBinary(PublishManifestBinaryInfo binary)
		{
			if (_binaries == null)
				_binaries = new List<PublishManifestBinaryInfo>();

			_binaries.Add(binary);
		}
		
		/// <summary>
		/// Matches with ordinal == on FriendlyName, not the AreEqual comparison AddTable uses. When
		/// no table matches, the scripts are dropped without notice; SingleOrDefault throws if more
		/// than one table has that exact name.
		/// </summary>
		public void AttachTableScripts(string tableName_manifestFriendly, List<PublishManifestTableScript> newTableScripts)
		{
			var table = _tables.SingleOrDefault( t => t.FriendlyName == tableName_manifestFriendly );
			
			if (table != null)
				table.AttachScripts(newTableScripts);
		}

		internal void AddServerBinaryFile(PublishManifestServerBinaryFileInfo serverBinaryFileInfo)
		{
			if (_serverBinaryFiles == null)
				_serverBinaryFiles = new List<PublishManifestServerBinaryFileInfo>();

			_serverBinaryFiles.Add(serverBinaryFileInfo);
		}

		/// <summary>
		/// Returns non-generic IEnumerable, so callers cast each item, as the foreach loops in
		/// CreateManifestDocument do. Iteration is deferred: the null check runs on the first
		/// MoveNext, so items added before enumeration starts are included.
		/// </summary>
		public IEnumerable EnumImages()
		{
			if (_images != null)
				foreach (var image in _images)
					yield return image;
		}

		public IEnumerable EnumImageCompositionFiles()
		{
			if (_imagingFiles != null)
				foreach (var compFile in _imagingFiles)
					yield return compFile;
		}

		public IEnumerable EnumTemplates()
		{
			if (_templates != null)
				foreach (var template in _templates)
					yield return template;
		}

		public IEnumerable EnumTables()
		{
			if (_tables != null)
				foreach (var table in _tables)
					yield return table;
		}

		public IEnumerable EnumAuthTables()
		{
			if (_authTables != null)
				foreach (var authTable in _authTables)
					yield return authTable;
		}

		/// <summary>
		/// Gathers the scripts attached to every table, keeps those for the requested succession
		/// and sorts them by Precedence ascending. Scripts loaded without a precedence attribute
		/// hold int.MaxValue and so come last; precedences 5, unset and 1 come out as 1, 5,
		/// MaxValue. OrderBy is stable, so equal precedences keep table order and then attach
		/// order.
		/// </summary>
		public IEnumerable<PublishManifestTableScript> EnumTableScripts(TableScriptExecutionSuccession succession)
		{
			return (_tables ?? Enumerable.Empty<PublishManifestTableInfo>())
						  .Where( t => t.AttachedScripts != null)
						  .Select( t => t.AttachedScripts )
						  .ConcatAll()
						  .Where( s => s.Succession == succession )
						  .OrderBy( s => s.Precedence );
		}

		/// <summary>
		/// Unlike the methods above, the binary and server file enumerators are typed, so their
		/// items need no cast.
		/// </summary>
		public IEnumerable<PublishManifestBinaryInfo> EnumBinaries()
		{
			if (_binaries != null)
				foreach (var binary in _binaries)
					yield return binary;
		}

		public IEnumerable<PublishManifestServerBinaryFileInfo> EnumServerBinaryFiles()
		{
			if (_serverBinaryFiles != null)
				foreach (var serverBinaryFile in _serverBinaryFiles)
					yield return serverBinaryFile;
		}

		/// <summary>
		/// Each count reports zero for a category that never received an item; Merge and
		/// CreateManifestDocument use these counts to test for emptiness.
		/// </summary>
		public int ImageCount
				{ get { return ((_images != null) ? _images.Count : 0); } }
		
		public int ImageCompositionFileCount
				{ get { return ((_imagingFiles != null) ? _imagingFiles.Count : 0); } }

		public int TemplateCount
				{ get { return ((_templates != null) ? _templates.Count : 0); } }

		public int TableCount
				{ get { return ((_tables != null) ? _tables.Count : 0); } }

		public int AuthTableCount
				{ get { return ((_authTables != null) ? _authTables.Count : 0); } }

		public int BinaryCount
				{ get { return ((_binaries != null) ? _binaries.Count : 0); } }

		public int ServerBinaryFileCount
				{ get { return ((_serverBinaryFiles != null) ? _serverBinaryFiles.Count : 0); } }

		#region Target DB Version

		/// <summary>
		/// Builds a new PublishSetTargetInfo with the same identifier instead of mutating the
		/// current one, so a reference taken earlier from TargetInfo keeps the old version.
		/// </summary>
		internal void SetTargetDbVersion(string newDbVersion)
		{
			var newTargetInfo	= new PublishSetTargetInfo(this.TargetInfo.Ident, newDbVersion);
			this.TargetInfo		= newTargetInfo;
		}

		#endregion // Target DB Version

		#region Merge

		/// <summary>
		/// Returns null when no manifests are given. The series list, exclude and selective options
		/// and source identity come only from the first manifest; the target and include options
		/// come from the arguments. Each category is concatenated in argument order, so table lists
		/// [A, B] and [C] give A, B, C.
		/// </summary>
		internal static PublishManifest Merge(PublishSetTargetInfo targetInfo, PublishInclude includeOptions, params PublishManifest[] manifests)
		{
			if ((manifests == null) || (manifests.Length == 0))
				return null;

			var master = new PublishManifest(	targetInfo,
												manifests[0].SeriesIdList,
												manifests[0].ExcludePublishOptions,
												manifests[0].SelectivePublishOptions,
												manifests[0].SourceIdentifier	);

			master.IncludeOptions				= includeOptions;

			foreach (var manifest in manifests)
			{
				// A source with an empty category is skipped, so the master list stays null unless
				// some manifest has entries, keeping the null-means-empty rule.
				if (manifest.TableCount > 0)
				{
					if (master.TableCount == 0)
						master._tables = new List<PublishManifestTableInfo>();

					// Inserting at the current count appends. Only references are copied, so the
					// info objects are shared between the master and its sources.
					master._tables.InsertRange(master.TableCount, manifest._tables);
				}

				if (manifest.ImageCount > 0)
				{
					if (master.ImageCount == 0)
						master._images = new List<PublishManifestFileInfo>();

					master._images.InsertRange(master.ImageCount, manifest._images);
				}

				if (manifest.ImageCompositionFileCount > 0)
				{
					if (master.ImageCompositionFileCount == 0)
						master._imagingFiles = new List<PublishManifestFileInfo>();

					master._imagingFiles.InsertRange(master.ImageCompositionFileCount, manifest._imagingFiles);
				}

				if (manifest.TemplateCount > 0)
				{
					if (master.TemplateCount == 0)
						master._templates = new List<PublishManifestFileInfo>();

					master._templates.InsertRange(master.TemplateCount, manifest._templates);
				}

				if (manifest.AuthTableCount > 0)
				{
					if (master.AuthTableCount == 0)
						master._authTables = new List<PublishManifestTableInfo>();

					master._authTables.InsertRange(master.AuthTableCount, manifest._authTables);
				}

				if (manifest.BinaryCount > 0)
				{
					if (master.BinaryCount == 0)
						master._binaries = new List<PublishManifestBinaryInfo>();

					master._binaries.InsertRange(master.BinaryCount, manifest._binaries);
				}

				if (manifest.ServerBinaryFileCount > 0)
				{
					if (master.ServerBinaryFileCount == 0)
						master._serverBinaryFiles = new List<PublishManifestServerBinaryFileInfo>();

					master._serverBinaryFiles.InsertRange(master.ServerBinaryFileCount, manifest._serverBinaryFiles);
				}
			}

			return master;
		}

		#endregion // Merge

		/// <summary>
		/// Has the same shape as Action&lt;PublishManifestFileInfo&gt;; AddImage,
		/// AddCompositingFile and AddTemplate convert to it as method groups in LoadFromXml.
		/// </summary>
		delegate void ManifestFileAdder(PublishManifestFileInfo file);

		/// <summary>
		/// XmlDocument.Load throws for an unreadable path or malformed XML before any manifest
		/// checks run.
		/// </summary>
		public static PublishManifest LoadFromFile(string manifestPath)
		{
			if (manifestPath == null)
				throw new ArgumentNullException("manifestPath", "Manifest path cannot be NULL.");

			var manifestXml = new XmlDocument();
			manifestXml.Load(manifestPath);

			return LoadFromXml(manifestXml);
		}

		/// <summary>
		/// Parses in-memory XML text and then uses the same reader as the file overload.
		/// </summary>
		public static PublishManifest LoadFromXml(string xmlManifest)
		{
			var manifestXml		= new XmlDocument();
			manifestXml.LoadXml(xmlManifest);

			return LoadFromXml(manifestXml);
		}

		public static PublishManifest LoadFromXml(XmlDocument xmlManifest)
		{
			if (xmlManifest == null)
				throw new ArgumentNullException("xmlManifest", "Manifest XML cannot be NULL.");

			// The // queries accept a publishManifest element at any depth, and every section
			// query below searches the whole document the same way.
			var manifestNode = xmlManifest.SelectSingleNode("//publishManifest");
				
			if (manifestNode == null)
				throw new ArgumentException("Invalid Publish Manifest file.  Unexpected root element.");

			// seriesList is the only required child; every other section may be missing and then
			// contributes nothing.
			var seriesListNode = xmlManifest.SelectSingleNode("//publishManifest/seriesList");

			if (seriesListNode == null)
				throw new ArgumentException("Invalid Publish Manifest file.  Missing seriesList element.");

			// Missing attributes fall back to Guid.Empty and the literal INVALID for the set;
			// targetDbVersion and the source fields get no default.
			var setGuid					= manifestNode.GetAttributeValue("publishSetGuid", Guid.Empty);
			var setName					= manifestNode.GetAttributeValue("publishSetName", "INVALID");
			var targetDbVersion			= manifestNode.GetAttributeValue("targetDbVersion");

			// Source Identity information

			var sourceDbPath			= manifestNode.GetAttributeValue("sourceDbPath");
			var sourceUser				= manifestNode.GetAttributeValue("sourceUser");
			var sourceMachine			= manifestNode.GetAttributeValue("sourceMachine");

			var registeredOrgName		= manifestNode.GetAttributeValue("registeredOrgName", "UNLICENSED");
			var registeredLicenseKey 	= manifestNode.GetAttributeValue("registeredLicenseKey");
			// The user count is read as an int and narrowed to short. productSku is read the same
			// way and then cast to the enum, which matches CreateManifestDocument writing the
			// enum's short value.
			var registeredUserCount		= (short)manifestNode.GetAttributeValue("registeredUserCount", 0);
			var registeredUserCountMayNotMatch = manifestNode.GetAttributeValue("registeredUserCountMayNotMatch", false);
			var productSku				= (ProductSku)(short)manifestNode.GetAttributeValue("productSku", 0);


			// SeriesList Information

			var seriesListSpec			= seriesListNode.GetAttributeValue("spec");
			// bool.Parse accepts True or False in any case, with surrounding whitespace; a missing
			// attribute defaults to False, and any other text throws FormatException.
			var seriesListIsAll			= bool.Parse(seriesListNode.GetAttributeValue("isAll", bool.FalseString));
			var seriesTotalCount		= seriesListNode.GetAttributeValue("totalCount", 0);

			// EXCLUDE_LIST Information
			var excludeSpecNode			= xmlManifest.SelectSingleNode("//publishManifest/excludeList");
			// A missing excludeList or selectiveList element gives ParseSpec an empty spec.
			var excludeSpec				= (excludeSpecNode != null) ? excludeSpecNode.GetAttributeValue("spec") : string.Empty;

			// SELECTIVE_LIST Information
			var selectiveSpecNode		= xmlManifest.SelectSingleNode("//publishManifest/selectiveList");
			var selectiveSpec			= (selectiveSpecNode != null) ? selectiveSpecNode.GetAttributeValue("spec") : string.Empty;

			// The manifest stores only the set guid and name, so the identifier's numeric argument
			// is fixed at 0.
			var targetInfo				= new PublishSetTargetInfo(new PublishSetIdentifier(0, setGuid, setName), targetDbVersion);
			var seriesIdList			= new SeriesIdListData(seriesListSpec, seriesListIsAll, seriesTotalCount);
			var excludePublishOptions	= ExcludePublishOptions.ParseSpec(excludeSpec);
			var selectivePublishOptions	= SelectivePublishOptions.ParseSpec(selectiveSpec);
			var sourceInfo				= new PublishSourceIdentifier(  sourceDbPath, sourceUser, sourceMachine, 
																		registeredOrgName, registeredLicenseKey, 
																		registeredUserCount, registeredUserCountMayNotMatch,
																		productSku );

			var manifest = new PublishManifest(targetInfo, seriesIdList, excludePublishOptions, selectivePublishOptions, sourceInfo);

			// TABLES
			
			var tableNodes = xmlManifest.SelectNodes("//publishManifest/tables/table");
			
			// Tables go through AddTable, so a later table whose friendly name matches an earlier
			// one is dropped during load.
			foreach (XmlNode tableNode in tableNodes)
				addManifestTableFromNode(manifest.TargetInfo.Ident.PublishSetGuid, tableNode, manifest.AddTable);

			// The flag depends on the section element's selectedForPublish attribute, or on
			// whether it had any entries; see getIsSelected.
			if (getIsSelected(xmlManifest.SelectSingleNode("//publishManifest/tables"), tableNodes.Count))
				manifest.IncludeOptions |= PublishInclude.Data;

			// IMAGES

			var imageNodes	= xmlManifest.SelectNodes("//publishManifest/images/image");

			foreach (XmlNode imageNode in imageNodes)
				addManifestFileFromNode(imageNode, manifest.TargetInfo.Ident.PublishSetGuid, manifest.AddImage);

			if (getIsSelected(xmlManifest.SelectSingleNode("//publishManifest/images"), imageNodes.Count))
				manifest.IncludeOptions |= PublishInclude.Images;

			// IMAGE COMPOSITION FILES

			var compFileNodes	= xmlManifest.SelectNodes("//publishManifest/compositions/composition");

			foreach (XmlNode compFileNode in compFileNodes)
				addManifestFileFromNode(compFileNode, manifest.TargetInfo.Ident.PublishSetGuid, manifest.AddCompositingFile);

			if (getIsSelected(xmlManifest.SelectSingleNode("//publishManifest/compositions"), compFileNodes.Count))
				manifest.IncludeOptions |= PublishInclude.ImageCompositionFiles;

			// TEMPLATES

			var templateNodes	= xmlManifest.SelectNodes("//publishManifest/templates/template");

			foreach (XmlNode templateNode in templateNodes)
				addManifestFileFromNode(templateNode, manifest.TargetInfo.Ident.PublishSetGuid, manifest.AddTemplate);

			if (getIsSelected(xmlManifest.SelectSingleNode("//publishManifest/templates"), templateNodes.Count))
				manifest.IncludeOptions |= PublishInclude.Templates;

			// AUTH TABLES
			var authTableNodes = xmlManifest.SelectNodes("//publishManifest/authTables/table");

			foreach (XmlNode authTableNode in authTableNodes)
				addManifestTableFromNode(manifest.TargetInfo.Ident.PublishSetGuid, authTableNode, manifest.AddAuthTable);

			if (getIsSelected(xmlManifest.SelectSingleNode("//publishManifest/authTables"), authTableNodes.Count))
				manifest.IncludeOptions |= PublishInclude.Auth;

			// BINARIES
			var binaryNodes = xmlManifest.SelectNodes("//publishManifest/binaries/binary");

			// Binaries and server files set no IncludeOptions flag; CreateManifestDocument marks
			// those sections selected by count alone.
			foreach (XmlNode binaryNode in binaryNodes)
				addManifestBinaryFromNode(manifest.TargetInfo.Ident.PublishSetGuid, binaryNode, manifest.AddBinary );

			// SERVER FILES
			var serverFileNodes = xmlManifest.SelectNodes("//publishManifest/serverBinaryFiles/serverBinaryFile");

			foreach (XmlNode serverFileNode in serverFileNodes)
				addManifestServerBinaryFileFromNode(manifest.TargetInfo.Ident.PublishSetGuid, serverFileNode, manifest.AddServerBinaryFile );

			// done
			return manifest;
		}

		/// <summary>
		/// A table element with child nodes but no scripts child (such as a plain text body) takes
		/// its name from the inner text; one with a scripts child, or with no children, takes the
		/// name attribute. Without a friendlyName attribute, the friendly name is the name with the
		/// set guid plus underscore removed, in the default hyphenated Guid format, so
		/// "&lt;guid&gt;_Orders" becomes Orders.
		/// </summary>
		static void addManifestTableFromNode(Guid pubSetGuid, XmlNode tableNode, Action<PublishManifestTableInfo> addTable)
		{
			var hasScripts			= tableNode.HasChildNodes			&& 
									  tableNode.SelectSingleNode("scripts") != null;

			var tableName			= (tableNode.HasChildNodes && !hasScripts)
									? tableNode.InnerText : tableNode.GetAttributeValue("name");

			var tableFriendlyName	= tableNode.GetAttributeValue("friendlyName")
									?? tableName.Replace(pubSetGuid + "_", "");

			// A missing rowCount becomes -1 while a missing length becomes 0.
			var rowCount			= tableNode.GetAttributeValue("rowCount", -1 );
			var length				= tableNode.GetAttributeValue("length", 0);
			// lastModifiedTime must be present and in the "u" universal sortable format that
			// appendTableNode writes, or ParseExact throws.
			var lastModifiedTime	= DateTime.ParseExact(tableNode.GetAttributeValue("lastModifiedTime"), "u", null);

			// The script iterator is materialized here so the table holds a finished list; tables
			// without scripts keep null.
			var tableScripts		= hasScripts ? readTableScripts(tableNode).ToList()
												 : null;

			// n.b. -- the order of the first args below is important
			addTable( new PublishManifestTableInfo( tableName, tableFriendlyName, rowCount, length, lastModifiedTime, tableScripts ));
		}
		
		/// <summary>
		/// Only a binary whose sourceType resolves to Database produces an entry; ToEnumValue is
		/// given Unknown as its fallback, and nodes of any other source type are read and
		/// discarded. The guid parameter is not used here.
		/// </summary>
		static void addManifestBinaryFromNode(Guid pubSetGuid, XmlNode binaryNode, Action<PublishManifestBinaryInfo> addBinary)
		{
			var fileName						= binaryNode.InnerText;
			var sourceType						= binaryNode.GetAttributeValue("sourceType").ToEnumValue(PublishManifestBinaryInfo.BinarySourceType.Unknown);
			var friendlyName					= binaryNode.GetAttributeValue("friendlyName");

			if ((PublishManifestBinaryInfo.BinarySourceType.Database == sourceType))
			{
				var forInsert					= binaryNode.GetAttributeValue("forInsert", false);
				var tableName					= binaryNode.GetAttributeValue("tableName");
				var keyFieldName				= binaryNode.GetAttributeValue("keyFieldName");
				var fieldName					= binaryNode.GetAttributeValue("fieldName");
				var recordId					= binaryNode.GetAttributeValue("recordId");

				// n.b. - the order of args below is important
				addBinary(new PublishManifestBinaryInfo(friendlyName, recordId, fileName, tableName, keyFieldName, fieldName, forInsert));
			}
		}

		/// <summary>
		/// Every server file node produces an entry; ToEnumValue is given ServerFileType.None as
		/// its fallback for the file type.
		/// </summary>
		static void addManifestServerBinaryFileFromNode(Guid pubSetGuid, XmlNode serverBinaryFileNode, Action<PublishManifestServerBinaryFileInfo> addServerBinaryFile)
		{
			var fileName						= serverBinaryFileNode.InnerText;
			var friendlyName					= serverBinaryFileNode.GetAttributeValue("friendlyName");
			var fileType						= serverBinaryFileNode.GetAttributeValue("fileType").ToEnumValue(PublishManifestServerBinaryFileInfo.ServerFileType.None);

			addServerBinaryFile(new PublishManifestServerBinaryFileInfo(fileName, friendlyName, fileType));
		}

		/// <summary>
		/// Lazy iterator over the table's scripts/script children; the caller materializes it with
		/// ToList.
		/// </summary>
		static IEnumerable<PublishManifestTableScript> readTableScripts(XmlNode tableNode)
		{
			var scriptNodes = tableNode.SelectNodes("scripts/script");

			if (scriptNodes != null)
				foreach (XmlNode scriptNode in scriptNodes)
				{
					var name				= scriptNode.GetAttributeValue("name");
					var succession			= scriptNode.GetAttributeValue("succession");
					// A missing succession means BeforePublish, which is also the fallback for
					// text ToEnumValue does not map.
					var succ				= (succession == null) ? TableScriptExecutionSuccession.BeforePublish
																   : succession.ToEnumValue(TableScriptExecutionSuccession.BeforePublish);
					var precedence			= scriptNode.GetAttributeValue("precedence");
					// A missing or unparseable precedence becomes int.MaxValue, which sorts the
					// script last in EnumTableScripts.
					var prec				= (precedence == null) ? int.MaxValue
																   : precedence.SafeParse( int.MaxValue );

					var isFilterFormulaAttrVal	= scriptNode.GetAttributeValue("isFilterFormula");
					// The flag holds only when the attribute equals true.ToString(), "True", under
					// AreEqual; these are the values appendTableNode writes.
					bool isFilterFormula	= ( (isFilterFormulaAttrVal != null) 	&& 
									   			isFilterFormulaAttrVal.AreEqual(true.ToString())	);

					var isGlobalFilterFmlaAttrVal = scriptNode.GetAttributeValue("isGlobalFilterFormula");
					bool isGlobalFilterFormula = ( (isGlobalFilterFmlaAttrVal != null) && 
														isGlobalFilterFmlaAttrVal.AreEqual(true.ToString())	);

					// The filter-formula flag wins over the global one. Only plain scripts receive
					// the parsed succession and precedence; both filter-formula types are built
					// from name, catId, text and seriesId.
					yield return (
						  isFilterFormula 		? new PublishManifestFilterFormulaScript( name, 
																						  scriptNode.GetAttributeValue("catId"),
																						  scriptNode.InnerText,
																						  scriptNode.GetAttributeValue("seriesId") )
						: isGlobalFilterFormula ? new PublishManifestGlobalFilterFormulaScript ( name,
																						  scriptNode.GetAttributeValue("catId"),
																						  scriptNode.InnerText,
																						  scriptNode.GetAttributeValue("seriesId") )
						: new PublishManifestTableScript( name,
														  succ,
														  prec,
							 							  scriptNode.InnerText ) );
				}
		}

		/// <summary>
		/// Shared by images, composition files and templates; the caller's adder decides which list
		/// receives the entry.
		/// </summary>
		static void addManifestFileFromNode(XmlNode fileNode, Guid pubSetGuid, ManifestFileAdder addManifestFile)
		{
			var fileName					= fileNode.InnerText;
			var friendlyName				= fileNode.GetAttributeValue("friendlyName")
										    ?? fileName.Replace(pubSetGuid + "_", "");

			// A missing exists attribute means the file exists, matching appendFileNode, which
			// writes the attribute only when it is false.
			var fileExists					= fileNode.GetAttributeValue("exists", true);

			addManifestFile(new PublishManifestFileInfo(fileName, friendlyName, fileExists));
		}

		/// <summary>
		/// A missing section element counts as not selected.
		/// </summary>
		static bool getIsSelected(XmlNode xmlNode, int sectionCount)
		{
			if (xmlNode == null)
				return false;

			var selectedForPublishAttr = xmlNode.GetAttributeValue("selectedForPublish", string.Empty);

			if (selectedForPublishAttr.Length <= 0)
				// The original manifests did not have this attribute.
				// Default to TRUE if we had any data to publish for this category.
				return (sectionCount > 0);

			// The attribute is compared case-insensitively with "True", so True or true select the
			// section, while any other non-empty value, such as yes, leaves it unselected.
			return (string.Compare(selectedForPublishAttr, bool.TrueString, StringComparison.InvariantCultureIgnoreCase) == 0);
		}

		#region Create Manifest Document

		/// <summary>
		/// Writes every section element even when it is empty, so LoadFromXml can restore the Data,
		/// Images, ImageCompositionFiles, Templates and Auth flags from selectedForPublish.
		/// </summary>
		internal XmlDocument CreateManifestDocument()
		{
			var doc			= new XmlDocument();
			var xmlDeclar	= doc.CreateXmlDeclaration("1.0", PublishManifestXmlEncodingName, null);

			doc.AppendChild(xmlDeclar);

			var manifestNode = doc.CreateElement("publishManifest");
			doc.AppendChild(manifestNode);

			manifestNode.AppendAttribute("publishSetName", 		this.TargetInfo.Ident.PublishSetName);
			manifestNode.AppendAttribute("publishSetGuid", 		this.TargetInfo.Ident.PublishSetGuid.ToString());
			manifestNode.AppendAttribute("targetDbVersion", 	this.TargetInfo.TargetDbVersion);

			manifestNode.AppendAttribute("sourceDbPath", 		this.SourceIdentifier.DbConnectionString);
			manifestNode.AppendAttribute("sourceUser", 			this.SourceIdentifier.UserName);
			manifestNode.AppendAttribute("sourceMachine", 		this.SourceIdentifier.MachineName);

			manifestNode.AppendAttribute("registeredOrgName", 	this.SourceIdentifier.RegisteredOrgName);
			manifestNode.AppendAttribute("registeredLicenseKey",this.SourceIdentifier.RegisteredLicenseKey);
			manifestNode.AppendAttribute("registeredUserCount", this.SourceIdentifier.RegisteredUserCount.ToString());
			manifestNode.AppendAttribute("registeredUserCountMayNotMatch",  (this.SourceIdentifier.RegisteredUserCountMayNotMatch ? bool.TrueString : bool.FalseString));
			manifestNode.AppendAttribute("productSku", ((short)this.SourceIdentifier.ProductSku).ToString());

			// LoadFromXml does not read includeSpec, so IncludeOptions flags other than the five
			// section flags are not restored on load.
			manifestNode.AppendAttribute("includeSpec", PublishUtil.PublishIncludeToString(this.IncludeOptions));

			var seriesListNode = manifestNode.AppendSimpleNode("seriesList");
			seriesListNode.AppendAttribute("spec", 		this.SeriesIdList.GetList()
																.CreateStringList() );
			seriesListNode.AppendAttribute("isAll", 	this.SeriesIdList.IsAll.ToString() );
			seriesListNode.AppendAttribute("totalCount",this.SeriesIdList.Info_TotalSeriesCount.ToString());

			manifestNode.AppendSimpleNode("excludeList").AppendAttribute("spec", this.ExcludePublishOptions?.ToString());
			manifestNode.AppendSimpleNode("selectiveList").AppendAttribute("spec", this.SelectivePublishOptions?.ToString());

			// Tables
			var tablesNode = manifestNode.AppendSimpleNode("tables");
			// This flag follows IncludeOptions rather than the count, so an empty tables section
			// can still be marked True and will load back as selected.
			tablesNode.AppendAttribute("selectedForPublish", PublishUtil.PublishIncludeHas(this.IncludeOptions, PublishInclude.Data) ? bool.TrueString : bool.FalseString);

			if (this.TableCount > 0)
				foreach (PublishManifestTableInfo tableInfo in this.EnumTables())
					appendTableNode(tablesNode, tableInfo);

			// Images
			var imagesNode = manifestNode.AppendSimpleNode("images");
			imagesNode.AppendAttribute("selectedForPublish", PublishUtil.PublishIncludeHas(this.IncludeOptions, PublishInclude.Images) ? bool.TrueString : bool.FalseString);

			if (this.ImageCount > 0)
				foreach (PublishManifestFileInfo fileInfo in this.EnumImages())
					appendFileNode(imagesNode, fileInfo, "image");

			// Composition Files
			var compsNode = manifestNode.AppendSimpleNode("compositions");
			compsNode.AppendAttribute("selectedForPublish", PublishUtil.PublishIncludeHas(this.IncludeOptions, PublishInclude.ImageCompositionFiles) ? bool.TrueString : bool.FalseString);

			if (this.ImageCompositionFileCount > 0)
				foreach (PublishManifestFileInfo fileInfo in this.EnumImageCompositionFiles())
					appendFileNode(compsNode, fileInfo, "composition");

			// Templates
			var templatesNode = manifestNode.AppendSimpleNode("templates");
			templatesNode.AppendAttribute("selectedForPublish", PublishUtil.PublishIncludeHas(this.IncludeOptions, PublishInclude.Templates) ? bool.TrueString : bool.FalseString);

			if (this.TemplateCount > 0)
				foreach (PublishManifestFileInfo fileInfo in this.EnumTemplates())
					appendFileNode(templatesNode, fileInfo, "template");

			// Auth Tables
			var authTablesNode = manifestNode.AppendSimpleNode("authTables");
			authTablesNode.AppendAttribute("selectedForPublish", PublishUtil.PublishIncludeHas(this.IncludeOptions, PublishInclude.Auth) ? bool.TrueString : bool.FalseString);

			if (this.AuthTableCount > 0)
				foreach (PublishManifestTableInfo authTableInfo in this.EnumAuthTables())
					appendTableNode(authTablesNode, authTableInfo);

			// Binaries
			var binariesNode = manifestNode.AppendSimpleNode("binaries");
			// Binaries and server files have no IncludeOptions flag; their sections are marked
			// selected only when they have entries.
			binariesNode.AppendAttribute("selectedForPublish", (this.BinaryCount > 0) ? bool.TrueString : bool.FalseString);

			if (this.BinaryCount > 0)
				foreach (PublishManifestBinaryInfo binaryInfo in this.EnumBinaries())
					appendBinaryNode(binariesNode, binaryInfo);

			// Server Binary Files
			var serverBinaryFilesNode = manifestNode.AppendSimpleNode("serverBinaryFiles");
			serverBinaryFilesNode.AppendAttribute("selectedForPublish", (this.ServerBinaryFileCount > 0) ? bool.TrueString : bool.FalseString);

			if (this.ServerBinaryFileCount > 0)
				foreach (PublishManifestServerBinaryFileInfo serverFileInfo in this.EnumServerBinaryFiles())
					appendServerBinaryFileNode(serverBinaryFilesNode, serverFileInfo);

			return doc;
		}

		/// <summary>
		/// Always writes the name attribute and puts scripts in a scripts child, so the reader
		/// takes the attribute branch when reading the node back.
		/// </summary>
		void appendTableNode(XmlNode parentNode, PublishManifestTableInfo tableInfo)
		{
			var node = parentNode.AppendSimpleNode("table");

			node.AppendAttribute("name", tableInfo.Name);
			node.AppendAttribute("friendlyName", tableInfo.FriendlyName);
			node.AppendAttribute("rowCount", tableInfo.RowCount.ToString());
			node.AppendAttribute("length", tableInfo.Length.ToString());
			node.AppendAttribute("lastModifiedTime", tableInfo.LastModifiedTime.ToString("u"));

			var scripts = getScriptsAttachedTo(tableInfo);

			if (scripts != null && scripts.Count > 0)
			{
				var scriptsNode = node.AppendSimpleNode("scripts");
				
				foreach (var script in scripts)
				{
					// Filter-formula scripts are written with FilterFormulaText as the element
					// text and plain scripts with Contents, matching the InnerText the reader
					// passes to each constructor.
					var     isSimpleScript  = (script as PublishManifestFilterFormulaScriptBase);
					var 	scriptText		= (isSimpleScript == null) ? script.Contents
																	   : isSimpleScript.FilterFormulaText;

					var scriptXmlNode		= scriptsNode.AppendSimpleNode("script", scriptText);

					scriptXmlNode.AppendAttribute("name", script.Name);
					// Succession and precedence are written for every script, though the reader
					// uses them only for plain scripts.
					scriptXmlNode.AppendAttribute("succession", script.Succession.ToString());
					scriptXmlNode.AppendAttribute("precedence", script.Precedence.ToString());

					if (isSimpleScript != null)
					{
						if (isSimpleScript is PublishManifestFilterFormulaScript)
							scriptXmlNode.AppendAttribute("isFilterFormula", true.ToString());

						else if ( isSimpleScript is PublishManifestGlobalFilterFormulaScript )
							scriptXmlNode.AppendAttribute("isGlobalFilterFormula", true.ToString());

						scriptXmlNode.AppendAttribute("catId", isSimpleScript.CatId);

						// seriesId is omitted when blank.
						if ( !string.IsNullOrWhiteSpace(isSimpleScript.SeriesId) )
							scriptXmlNode.AppendAttribute( "seriesId", isSimpleScript.SeriesId );
					}
				}
			}
		}
		
		/// <summary>
		/// Returns a new list of the attached scripts, or null when none are attached;
		/// appendTableNode checks for both null and empty.
		/// </summary>
		List<PublishManifestTableScript> getScriptsAttachedTo(PublishManifestTableInfo tableInfo)
		{
			if (tableInfo.AttachedScripts == null)
				return null;

			return (tableInfo.AttachedScripts ?? new List<PublishManifestTableScript>()).ToList();
		}

		/// <summary>
		/// The file name becomes the element text, which addManifestFileFromNode reads back as
		/// InnerText.
		/// </summary>
		static void appendFileNode(XmlNode parentNode, PublishManifestFileInfo fileInfo, string nodeName)
		{
			var fileNode = parentNode.AppendSimpleNode(nodeName, fileInfo.Name);
			fileNode.AppendAttribute("friendlyName", fileInfo.FriendlyName);

			if (!fileInfo.FileExists)
				fileNode.AppendAttribute("exists", bool.FalseString);
		}

		/// <summary>
		/// The database fields are written only for the Database source type, mirroring
		/// addManifestBinaryFromNode, which reads them only in that case.
		/// </summary>
		static void appendBinaryNode(XmlNode parentNode, PublishManifestBinaryInfo binInfo)
		{
			var fileNode = parentNode.AppendSimpleNode( "binary", binInfo.FileName );

			fileNode.AppendAttribute( "sourceType", binInfo.SourceType.ToStringValue() );
			fileNode.AppendAttribute( "friendlyName", binInfo.FriendlyName );

			if ( PublishManifestBinaryInfo.BinarySourceType.Database == binInfo.SourceType )
			{
				fileNode.AppendAttribute("forInsert", binInfo.ForInsert ? bool.TrueString : bool.FalseString);
				fileNode.AppendAttribute("tableName", binInfo.TableName);
				fileNode.AppendAttribute("keyFieldName", binInfo.KeyFieldName);
				fileNode.AppendAttribute("fieldName", binInfo.FieldName);
				fileNode.AppendAttribute("recordId", binInfo.RecordId);
			}
		}

		/// <summary>
		/// Writes the name as element text and the type through ToStringValue, the form
		/// addManifestServerBinaryFileFromNode parses back with ToEnumValue.
		/// </summary>
		static void appendServerBinaryFileNode(XmlNode parentNode, PublishManifestServerBinaryFileInfo fileInfo)
		{
			var fileNode = parentNode.AppendSimpleNode( "serverBinaryFile", fileInfo.Name );

			fileNode.AppendAttribute( "friendlyName", fileInfo.FriendlyName );
			fileNode.AppendAttribute( "fileType",	  fileInfo.FileType.ToStringValue() );
		}
		#endregion // Create Manifest Document
	}
}
