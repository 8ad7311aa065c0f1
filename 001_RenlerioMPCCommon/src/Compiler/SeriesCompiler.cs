using Renlerio.CalcEngine;
using Renlerio.Common;
using Renlerio.Core.Mpc.DataAccess;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Collections;
using FarPoint.Excel;
using FarPoint.Web.Spread;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Renlerio.MPC.Common.Compiler
{
    public sealed partial class SeriesCompiler : CompilerBase
    {
        /// <summary>
        /// This is on by default, while DoFormulaValidation defaults to false.
        /// </summary>
        public bool DoCircularRefDetection { get; set; } = true;
        private const string RootTableName = "CV_Compile";
        private const int RuleIdListLength = 4000;
        private const int MaxLookupTableNameLength = 30;
        internal const string InternalFunctionPrefix = "INTERNAL";

        private PropSheetFarPoint _fps;
        private readonly SeriesIdentifier _seriesId;
        private readonly TranslationPropLookup _boolProps;
        private readonly DataConnectionInfo _exDb;
        private readonly CompilerDbHelper _db;
        private CaseInsensitiveDictionary<SeriesCompiler.CatStateFormulaData> _catStateFormulaMap;
        private CaseInsensitiveDictionary<string> _runtimeLists = null;
        private CaseInsensitiveDictionary<string> _queries = null;

        private CaseInsensitiveDictionary<string> _runtimeCategories = null;
        private readonly List<InfoContext> _mappingContext = new List<SeriesCompiler.InfoContext>();
        SeriesCompileResult _result = null;
        const string BlankNumber = "0";
        const string BlankText = "\"\"";
        const string BlankBoolean = "FALSE";

        int _deadlockRetryCount = 0;
        readonly CaseInsensitiveDictionary<FormulaRefInfo> _absFormulaRef = new CaseInsensitiveDictionary<FormulaRefInfo>();
        /// <summary>
        /// The helper and the boolean property lookup both get the same series and connection, so
        /// they read from one publish set.
        /// </summary>
        public SeriesCompiler(SeriesIdentifier seriesId, DataConnectionInfo exDb)
        {
            this._seriesId = seriesId;
            this._db = new CompilerDbHelper(seriesId, exDb);
            this._boolProps = new TranslationPropLookup(((PublishSetIdentifier)seriesId).PublishSetId, exDb);
            this._exDb = exDb;
        }

        /// <summary>
        /// This overload works through an MpcQuery, so _exDb is never set here and any code that
        /// reads it has to handle null.
        /// </summary>
        public SeriesCompiler(SeriesIdentifier seriesId, MpcQuery dcDb)
        {
            this._seriesId = seriesId;
            this._db = new CompilerDbHelper(seriesId, dcDb);
            // Unlike the other constructor, this one takes the publish set id from
            // GetEarlyPublishSetId rather than PublishSetId, and it leaves _exDb null.
            this._boolProps = new TranslationPropLookup(((PublishSetIdentifier)seriesId).GetEarlyPublishSetId(), dcDb);
            this._exDb = null;
        }

        const string RuleFlagOptionSql = @"FROM CT_ModelOption mo INNER JOIN CT_Option o ON mo.PublishSetID = o.PublishSetID AND mo.OptionID = o.OptionID WHERE o.PublishSetID = @publishSetID AND mo.SeriesID = @seriesID AND o.CatID = @catID";
        public string SeriesId { get { return _seriesId.SeriesId; } }
        public bool DoFormulaValidation { get; set; }
        public static string CreateConfigFileName(SeriesIdentifier seriesId)
        {
            // The name takes the form "{PublishSetGuid}_{SeriesId}.cfg", so series in different
            // publish sets get different files.
            return $"{((PublishSetIdentifier)seriesId).PublishSetGuid}_{seriesId.SeriesId}.cfg";
        }
        public static string CreateConfigFileNameForStaging(SeriesIdentifier seriesId)
        {
            // The "_pre_" marker keeps the staging file name apart from the published file name
            // for the same publish set and series.
            return $"{((PublishSetIdentifier)seriesId).PublishSetGuid}_pre_{seriesId.SeriesId}.cfg";
        }
    }
}
