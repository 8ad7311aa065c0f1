/*
 * Holds the settings for one publish run, which PublishContextBase.GetContext and the publishers
 * read. The fields carry defaults: all series, all content and a full publish. Two factories build
 * options for offline runs. One extracts a .publish archive to a temp folder and takes its include
 * set from the staged manifest. The other wraps a bare set GUID so that GetContext builds a
 * GuidContext.
 */
using Renlerio.MPC.Utilities.Publish.Support.IdLists;

namespace Renlerio.MPC.Utilities.Publish.Support
{
    // CAREFUL: These public options are serialized to/from one or more service calls in the
    // C# publishing tool.  Changes to this class must therefore be compatible with prior 
    // service calls until the application and service versions are kept in sync.

    public sealed class PublishOptions 
    {
        /// <summary>
        /// Its runtime type decides which context GetContext builds; null combined with
        /// PurgeOption.All gives a purge-only run.
        /// </summary>
        public DataSourceBase SourceData;
        public bool UpdateServerDbRef;
        public bool DisplayCoercedData;
        public bool PublishEmptyColumns;
        public bool SuppressCircularRefDetection;

        private SeriesIdList _seriesList = SeriesIdList.AllSeries;
        /// <summary>
        /// Null by default; MpcContext and StagedContext substitute a new instance when given null.
        /// </summary>
        private ExcludePublishOptions _excludePublishOptions;
        private SelectivePublishOptions _selectivePublishOptions;
        private PublishInclude _include = PublishInclude.All;
        /// <summary>
        /// Enum fields without an initializer start at the enum's zero value.
        /// </summary>
        private PurgeOption _purgeOption;
        private CompileOption _compileOption;
        private PreCompileOption _preCompileOption;
        private TargetArchiveOption _targetArchiveOption;
        private StageOption _stageOption = StageOption.FullPublish;
        private Verbosity _verbosity;

        public PublishOptions(DataSourceBase sourceData)
        {
            this.SourceData = sourceData;
        }

        /// <summary>
        /// Creates a default set of publish options with the specified file path as the offline source.
        /// </summary>
        /// <param name="fullArchiveFilePath">The path to the archive to load</param>
        /// <returns>Suggested publish options object for offline publish operations</returns>
        public static PublishOptions CreateOfflinePublishOptions(string fullArchiveFilePath)
        {
            // The extracted folder becomes a StagedDataSource, so GetContext builds a
            // StagedContext over it.
            var tempDir = extractArchive(fullArchiveFilePath);
            var opts = new PublishOptions(new StagedDataSource(tempDir));
            var manifest = PublishManifest.LoadFromFile(System.IO.Path.Combine(tempDir, "PublishManifest.xml"));
            // The manifest's include set replaces the All default, while StageOption keeps its
            // FullPublish default.
            opts.PublishInclude = manifest.IncludeOptions;
            opts.CompileOption = CompileOption.Compile;
            opts.PreCompileOption = PreCompileOption.PreCompile;
            opts.SeriesList = SeriesIdList.AllSeries;
            opts.TargetArchiveOption = TargetArchiveOption.Ignore;

            return opts;
        }

        /// <summary>
        /// The set is named by GUID alone; GetContext turns the GuidDataSource into a GuidContext,
        /// which looks up the set's ID on the target.
        /// </summary>
        public static PublishOptions CreateOfflineUnpublishOptions(System.Guid publishSetGuid)
        {
            var opts = new PublishOptions(new GuidDataSource(publishSetGuid));
            opts.PublishInclude = PublishInclude.All;
            opts.SeriesList = SeriesIdList.AllSeries;
            opts.TargetArchiveOption = TargetArchiveOption.Ignore;
            return opts;
        }

        #region Accessors

        public SeriesIdList SeriesList
        {
            get { return this._seriesList; }
            set { this._seriesList = value; }
        }

        public ExcludePublishOptions ExcludePublishOptions
        {
            get { return this._excludePublishOptions; }
            set { this._excludePublishOptions = value; }
        }

        public SelectivePublishOptions SelectivePublishOptions
        {
            get { return this._selectivePublishOptions; }
            set { this._selectivePublishOptions = value; }
        }

        public PublishInclude PublishInclude
        {
            get { return this._include; }
            set { this._include = value; }
        }

        public PurgeOption PurgeOption
        {
            get { return this._purgeOption; }
            set { this._purgeOption = value; }
        }

        public StageOption StageOption
        {
            get { return this._stageOption; }
            set { this._stageOption = value; }
        }

        public CompileOption CompileOption
        {
            get { return this._compileOption; }
            set { this._compileOption = value; }
        }

        public PreCompileOption PreCompileOption
        {
            get { return this._preCompileOption; }
            set { this._preCompileOption = value; }
        }

        public TargetArchiveOption TargetArchiveOption
        {
            get { return this._targetArchiveOption; }
            set { this._targetArchiveOption = value; }
        }

        public Verbosity Verbosity
        {
            get { return this._verbosity; }
            set { this._verbosity = value; }
        }

        public bool UseSynchronousService { get; set; }

        #endregion

        /// <summary>
        /// Delegates the flag test to PublishUtil, passing the current include value.
        /// </summary>
        public bool PublishIncludeHas(PublishInclude value)
        {
            return PublishUtil.PublishIncludeHas(this._include, value);
        }

        // Make a copy of the archive that we can manipulate if we need to, 
        // so we don't risk corrupting the original.
        private static string extractArchive(string fullArchiveFilePath)
        {
            // A random folder name under the temp path keeps separate extractions in separate
            // folders.
            var tempDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
            System.IO.Directory.CreateDirectory(tempDir);
            var archiveCopy = System.IO.Path.Combine(tempDir, System.IO.Path.GetFileName(fullArchiveFilePath));
            // File.Copy throws if the source file is missing or the destination name already
            // exists.
            System.IO.File.Copy(fullArchiveFilePath, archiveCopy);
            // Extraction goes into the same folder as the copy, so the returned folder holds both
            // the archive copy and its contents.
            using (var inFile = Renlerio.Common.Archive.ArchiveFile.Open(archiveCopy))
            { inFile.ExtractAll(tempDir); }
            return tempDir;
        }
    }
}
