/*
 * Defines the contexts built from real source data or from purge requests. MpcContext reads a
 * Design Center database through one MpcQuery: it takes the set GUID and target SQL version from
 * it, resolves the template, image and compositing folders from settings with fallbacks, and
 * exposes the ID lists and options to the publishers. CreateManifest records those choices.
 * StagedContext reads an already staged folder back through its PublishManifest.xml and reserves
 * or fakes a target set ID. PurgeOnlyContext carries only the target and the sets to purge.
 */
using Renlerio.Common.DataAccess;
using System.IO;
using System;
using Renlerio.Common.IO;
using System.Collections.Generic;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common;
using Renlerio.Common.Utility;
using Renlerio.Common;
using Renlerio.MPC.Utilities.Publish.Support.IdLists;
using Renlerio.TableDesigner.Support.PriceList.Providers;
using System.Linq;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    internal sealed class MpcContext : PublishContextBase 
    {
        /// <summary>
        /// One query object is shared by the ID lists and the settings reads below, and is exposed
        /// as QueryEngine.
        /// </summary>
        private readonly MpcQuery _mpcQuery;
        private readonly SeriesIdListData _seriesList;
        private readonly ListLookupIdListData _listIdList;
        private readonly ListLookupIdListData _lookupIdList;

        private readonly ExcludePublishOptions _excludePublishOptions;
        private readonly SelectivePublishOptions _selectivePublishOptions;

        private readonly string _imagePath;
        private readonly string _imageCompositingPath;
        private readonly string _templatePath;


        /// <summary>
        /// Reads run in order against the source: the set GUID, then TargetSQLVersion, then the
        /// folder settings. The first two throw PublishException when they fail or come back
        /// missing, so no staging folder is created for an unusable source.
        /// </summary>
        internal MpcContext(TargetSite targetSite, MpcDatabaseSource sourceData, SeriesIdList seriesList, DirectoryProvisioner dirProv, List<PublishSetIdentifier> publishedSetIds, ExcludePublishOptions excludePublishOptions, SelectivePublishOptions selectivePublishOptions) 
            : base(targetSite, sourceData, publishedSetIds)
        {
            this._mpcQuery = MpcQuery.Create(sourceData.ConnectionString);
            this._seriesList = new SeriesIdListData(seriesList, this._mpcQuery);
            // Both lists cover all IDs and differ only in the last flag.
            this._listIdList = new ListLookupIdListData(ListLookupIdList.AllIds, this._mpcQuery, false);
            this._lookupIdList = new ListLookupIdListData(ListLookupIdList.AllIds, this._mpcQuery, true);

            _excludePublishOptions = excludePublishOptions ?? new ExcludePublishOptions();
            _selectivePublishOptions = selectivePublishOptions ?? new SelectivePublishOptions();
            
            Guid dcPubSetGuid;
            try { dcPubSetGuid = _mpcQuery.GetDesignCenterPublishSetGuid(); }
            catch (Exception e)
            {throw new PublishException("Unable to read PublishSetID GUID from Design Center database.", e); }

            var dbVersion = _mpcQuery.GetSettingValue("TargetSQLVersion");
            if (string.IsNullOrWhiteSpace(dbVersion))
            {throw new PublishException("TargetSQLVersion not found in Design Center database.");}

            var pubSetName = DataUtil.ExtractPublishSetName(sourceData.ConnectionString);
            // The set ID stays -1; this context does not reserve one on the target.
            var pubSetId = new PublishSetIdentifier(-1, dcPubSetGuid, pubSetName);
            this.TargetInfo = new PublishSetTargetInfo(pubSetId, dbVersion);

            // Base folder for the path fallbacks: the Access file's own folder for Access sources,
            // otherwise MPCDatabasePath\MSSQL\ followed by the set name taken from the connection
            // string.
            var accessDbFolder = _mpcQuery.IsAccessDb
                ? Path.GetDirectoryName(sourceData.GetAccessDbFilePath())
                : Path.Combine(NamedPath.MPCDatabasePath, "MSSQL", DataUtil.ExtractPublishSetName(this._mpcQuery.ConnectionString));

            // Fallbacks chain. With ImageDir empty, the image path equals the template path. With
            // TemplateDir also empty, both equal accessDbFolder. Compositing defaults to
            // accessDbFolder\imaging.
            this._templatePath = this.getPathFromSetting("TemplateDir", accessDbFolder);
            this._imagePath = this.getPathFromSetting("ImageDir", this._templatePath);
            this._imageCompositingPath = this.getPathFromSetting("ImageCompositingDir", Path.Combine(accessDbFolder, "imaging"));
            // Uses the same GUID-named staging subfolder scheme as GuidContext.
            this.RootStagingFolder = dirProv.CreateSubDirectory(this.TargetInfo.Ident.PublishSetGuid.ToString());
        }

        internal MpcQuery QueryEngine
        {
            get { return this._mpcQuery; }
        }

        internal string SourceConnectionString 
        {
            get { return SourceData.ConnectionString;  }
        }

        internal string SourceAccessDbFilePath
        {
            get { return SourceData.SourcePath; } 
        }

        /// <summary>
        /// Returns null unless the source is an MpcDatabaseSource; in this class it is one, because
        /// the constructor takes that type.
        /// </summary>
        internal string ExtractAccessDbFilePath()
        {
            return !(SourceData is MpcDatabaseSource) ? null : ((MpcDatabaseSource) SourceData).GetAccessDbFilePath();
        }

        /// <summary>
        /// A null or empty setting falls back to defaultIfNull, and when that is also null, to the
        /// Access file path.
        /// </summary>
        private string getPathFromSetting(string settingName, string defaultIfNull)
        {
            var path = this._mpcQuery.GetSettingValue(settingName);
            if (!string.IsNullOrEmpty(path)) { return path; }

            path = defaultIfNull ?? ExtractAccessDbFilePath();
            return path;
        }

        internal SeriesIdListData SeriesList
        {
            get { return this._seriesList; }
        }

        internal ListLookupIdListData ListIdList 
        { get { return this._listIdList; } }
    
        internal ListLookupIdListData LookupIdList 
        { get { return this._lookupIdList; } }

        internal ExcludePublishOptions ExcludePublishOptions
        {
            get { return _excludePublishOptions; }
        }

        internal SelectivePublishOptions SelectivePublishOptions
        {
            get { return _selectivePublishOptions; }
        }

        internal string ImagePath
        {
            get { return _imagePath; }
        }

        internal string ImageCompositingPath
        {
            get { return _imageCompositingPath; }
        }

        internal string TemplatePath
        {
            get { return _templatePath; }
        }

        public PublishManifest CreateManifest()
        {
            // The source is identified by the source path when one is set, otherwise by the
            // connection string.
            return new PublishManifest(this.TargetInfo, this._seriesList, _excludePublishOptions, _selectivePublishOptions, new PublishSourceIdentifier(SourceAccessDbFilePath ?? SourceData.ConnectionString));
        }

        /// <summary>
        /// True only when the price-list property table for index 0 exists and has at least one
        /// column that is not a price extension key. A table holding only key columns gives false.
        /// </summary>
        public bool HasPriceListPropDefs()
        {
            var tableName = PriceListTableProviderBase.GetPriceListPropTableName(0);
            return this._mpcQuery.TableExists(tableName) && tableHasPriceListPropColumns(tableName);
        }

        private bool tableHasPriceListPropColumns(string tableName)
        {
            return _mpcQuery.GetTableColumnNames(tableName).Any(c => !PublishUtil.IsPriceExtKeyColumnName(c));
        }
    }

    /// <summary>
    /// Reads a staged folder back into a context. The constructor throws InvalidOperationException
    /// when PublishManifest.xml is absent; missing manifest attributes fall back to the defaults
    /// passed to GetNodeValue.
    /// </summary>
    internal sealed class StagedContext : PublishContextBase 
    {
        private readonly SeriesIdList _seriesIdList;
        private readonly ExcludePublishOptions _excludePublishOptions;
        private readonly SelectivePublishOptions _selectivePublishOptions;

        public SeriesIdList SeriesIdList { get { return this._seriesIdList; } }

        internal ExcludePublishOptions ExcludePublishOptions
        {
            get { return _excludePublishOptions; }
        }

        internal SelectivePublishOptions SelectivePublishOptions
        {
            get { return _selectivePublishOptions; }
        }

        internal StagedContext(TargetSite targetSite, StagedDataSource sourceData, List<PublishSetIdentifier> publishedSetIds, ExcludePublishOptions excludePublishOptions, SelectivePublishOptions selectivePublishOptions) 
            : base(targetSite, sourceData, publishedSetIds)
        {
            string manifestFilePath = Path.Combine(sourceData.SourcePath, "PublishManifest.xml");
            if (!File.Exists(manifestFilePath))
            { throw new InvalidOperationException("Unable to load the specified publish manifest: " + manifestFilePath); }

            var nav = Renlerio.Core.Utility.Xml.XmlCommon.GetNavigatorFromFile(manifestFilePath);
            var pubSetGuid = Renlerio.Core.Utility.Xml.XmlCommon.GetNodeValue(nav, "//publishManifest/@publishSetGuid", Guid.Empty);
            var pubSetName = Renlerio.Core.Utility.Xml.XmlCommon.GetNodeValue(nav, "//publishManifest/@publishSetName", "INVALID");
            var targetDbVersion = Renlerio.Core.Utility.Xml.XmlCommon.GetNodeValue(nav, "//publishManifest/@targetDbVersion", (string)null);
            // For database targets, this reserves a set ID on the target while the context is
            // being constructed.
            this.TargetInfo = targetSite.UsesPublisherService
                ? CreatePublishSetServiceTargetInfo(pubSetGuid, pubSetName, targetDbVersion)
                : CreatePublishSetTargetInfo(targetSite, pubSetGuid, pubSetName, targetDbVersion);

            // The staged source folder is the root, so GetStagingFolder creates and returns
            // subfolders inside it.
            this.RootStagingFolder = sourceData.SourcePath;

            // The series spec is read from the manifest rather than from the publish options.
            var includeSeriesSpec = Renlerio.Core.Utility.Xml.XmlCommon.GetNodeValue(nav, "//publishManifest/seriesList/@spec", (string)null);
            this._seriesIdList = SeriesIdList.Create(includeSeriesSpec);
            _excludePublishOptions = excludePublishOptions ?? new ExcludePublishOptions();
            _selectivePublishOptions = selectivePublishOptions ?? new SelectivePublishOptions();
        }

        /// <summary>
        /// Returns the first *.publish file that Directory.GetFiles reports in the source folder,
        /// or null when there is none.
        /// </summary>
        public string FindArchiveFile()
        {
            string archiveFile = null;
            var archiveFiles = Directory.GetFiles(this.SourceData.SourcePath, "*.publish");
            if (archiveFiles.Length > 0)
            { archiveFile = archiveFiles[0]; }

            return archiveFile;
        }
    }

    /// <summary>
    /// Has no source data, target info or staging folder; it holds only the target and the set
    /// list, which may be null.
    /// </summary>
    internal sealed class PurgeOnlyContext : PublishContextBase {
        internal PurgeOnlyContext(TargetSite targetSite, List<PublishSetIdentifier> publishedIds)
            : base(targetSite, null, publishedIds) {}
    }
}
