/*
 * Models a localization table tied to one base table and one of its internal columns, and builds
 * the column definitions the designer shows for it. Table facts come from DatabaseSchemaHelper,
 * using Id as the localization table's name, and each property runs that query again on every
 * read. GetInitialColumnDefs yields the key columns, then a Default column, then one column per
 * language from the table adapter, then the sequence columns, in the same order as ColumnOrdering.
 * PostDecorateColumnDef then makes every column except the language columns read-only. Two static
 * maps give a friendly name and filter columns per Id, and fall back to the Id itself and to no
 * filters.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Renlerio.Core.Mpc.DataAccess.Schema;
using Renlerio.Common.Utility;
using Renlerio.TableDesigner.Support.DatabaseHelpers;
using Renlerio.TableDesigner.Support.PriceList;
using Renlerio.Core.Utility;

namespace Renlerio.TableDesigner.Support.Model
{
    [System.Diagnostics.DebuggerDisplay("Lang {Id}.{InternalColumnName}")]
    public class ConfigLang : DesignableTableBase, ITreeViewTable
    {
        #region Static members

        /// <summary>
        /// Name of the column that holds the default-language value; the list-detail subclass uses
        /// it as well.
        /// </summary>
        public const string DefaultLanguageName = "Default";
        /// <summary>
        /// Appended to a base name to form a list localization table's internal name, e.g. "Colors"
        /// becomes "Colors_Lang".
        /// </summary>
        public const string LangInternalNameSuffix = "_Lang";
        /// <summary>
        /// Prepended by TableDisplayName, so these entries appear indented by five spaces in tree
        /// view listings.
        /// </summary>
        private const string _listNameLeftPadding = "     ";

        /// <summary>
        /// Keyed by localization table Id with the default case-sensitive comparer, so an Id that
        /// differs only in case gets no friendly name.
        /// </summary>
        private static readonly Dictionary<string, string> _friendlyTableNames = new Dictionary<string, string>
        {
            {"CT_Series_Lang", "Series"},
            {"CT_Model_Lang", "Model"},
            {"CT_ModelVariant_Lang", "ModelVariant"},
            {"CT_Category_Lang", "Category"},
            {"CT_Option_Lang", "Option"},
            {"CT_OptionProp_Lang", "Option/Property"},
            {"CT_Page_Lang", "Tab"},
            {"CT_Rule_Lang", "Rule"},
            {"CT_SeriesCat_Lang", "Series/Category"},
            {"CT_SubCategory_Lang", "SubCategory"},
            {"CT_SuperCategory_Lang", "SuperCategory"},
            {"CT_Property_Lang", "Property"},
            {"CT_SuperSeries_Lang", "SuperSeries"},
            {"CT_SubSeries_Lang", "SubSeries"},
            {"CT_Validation_Lang", "Validation"},
            {"CT_ObjectLink_Lang", "ObjectLink"}
        };

        /// <summary>
        /// Same order in which GetInitialColumnDefs yields its columns: keys, Default, each
        /// language, then sequence columns.
        /// </summary>
        private static readonly List<SpecialColumnFlags> _columnOrdering = new List<SpecialColumnFlags>
        {
            SpecialColumnFlags.LangKey,
            SpecialColumnFlags.DefaultLanguage,
            SpecialColumnFlags.Language,
            SpecialColumnFlags.LangSeqNo
        };

        /// <summary>
        /// Filter columns per Id. Every instance shares these arrays, so callers must not change
        /// their elements.
        /// </summary>
        private static readonly Dictionary<string, string[]> _filterColumnNames = new Dictionary<string, string[]>
        {
            {"CT_Model_Lang", new[] {"SeriesID"}},
            {"CT_Option_Lang", new[] {"CatID"}},
            {"CT_OptionProp_Lang", new[] {"SeriesID", "ModelID", "CatID", "PropID"}},
            {"CT_SeriesCat_Lang", new[] {"SeriesID", "CatID"}}
        };

        #endregion

        #region Construction

        /// <summary>
        /// Every instance gets ConfigTableType.Localization, and langTableId becomes Id, which
        /// every schema lookup below uses as the table name.
        /// </summary>
        protected internal ConfigLang(ConfigTableAdapter tableAdapter, string langTableId, string baseTableName, string internalColumnName)
                : base(tableAdapter, ConfigTableType.Localization, langTableId)
        {
            BaseTableName = baseTableName;
            InternalColumnName = internalColumnName;
        }

        #endregion


        #region Static methods

        /// <summary>
        /// Return a new instance for an existing lang table.
        /// </summary>
        /// <param name="tableAdapter"></param>
        /// <param name="langTableId"></param>
        /// <param name="baseTableName"></param>
        /// <param name="internalColumnName"></param>
        /// <returns></returns>
        internal static ConfigLang GetForExisting(ConfigTableAdapter tableAdapter, string langTableId, string baseTableName, string internalColumnName)
        {
            return new ConfigLang(tableAdapter, langTableId, baseTableName, internalColumnName);
        }

        /// <summary>
        /// The strings table always maps CT_String_Lang to CT_String with the Value column, so no
        /// names are passed in.
        /// </summary>
        internal static ConfigLangStrings GetStringsTable(ConfigTableAdapter tableAdapter)
        {
            return new ConfigLangStrings(tableAdapter);
        }

        #endregion

        #region Properties

        public string BaseTableName { get; protected set; }

        /// <summary>
        /// Temporarily public so that ConfigTableDataAdapter can create a KeyValuePair instance. 
        /// </summary>
        public virtual string DisplayName
        {
            // Example: Id "CT_Option_Lang" with column "Descr" gives "Option : Descr". When
            // InternalColumnName is null the text ends with " : ".
            get { return string.Format("{0} : {1}", FriendlyTableName, InternalColumnName); }
        }

        public string InternalColumnName { get; private set; }

        internal virtual SchemaColumnInfo InternalColumnInfo
        {
            // Looks up the column named by InternalColumnName in this localization table's schema;
            // the list-detail subclass builds this info itself instead.
            get { return DatabaseSchemaHelper.GetTableColumn(Id, InternalColumnName); }
        }

        internal virtual SchemaColumnInfo SeqNoColumnInfo
        {
            get { return DatabaseSchemaHelper.GetTableSeqNoColumn(Id); }
        }

        public virtual bool CanAddDeleteRows
        {
            // Of the classes here, only ConfigLangStrings returns true.
            get { return false; }
        }

        public bool IsOptionPropInitValue
        {
            // True only for the InitValue column of the CT_OptionProp base table, with both names
            // compared by IsEqualTo.
            get { return ("CT_OptionProp".IsEqualTo(BaseTableName) && "InitValue".IsEqualTo(InternalColumnName)); }
        }

        public string FriendlyTableName
        {
            get
            {
                string friendlyName;

                // Falls back to the raw Id when the map has no entry.
                if (!_friendlyTableNames.TryGetValue(Id, out friendlyName))
                {
                    return Id;
                }

                return friendlyName;
            }
        }

        internal override List<SpecialColumnFlags> ColumnOrdering
        {
            get { return _columnOrdering; }
        }

        internal virtual IEnumerable<SchemaColumnInfo> KeyColumns
        {
            // Keeps only the schema key columns flagged IsLangBaseTableKey; the list subclass
            // replaces them with a single _ID_ column.
            get { return getBaseTableKeyColumns(Id); }
        }

        internal string[] KeyColumnNames
        {
            // Each read runs the schema query behind KeyColumns again.
            get { return KeyColumns.Select(c => c.Name).ToArray(); }
        }

        internal virtual IEnumerable<SchemaColumnInfo> LocalizedInternalColumns
        {
            get { return getLocalizedInternalColumns(Id); }
        }

        internal string[] LocalizedInternalColumnNames
        {
            get { return LocalizedInternalColumns.Select(c => c.Name).ToArray(); }
        }

        internal virtual SchemaColumnInfo LangIdColumnInfo
        {
            // First throws InvalidOperationException when no column is flagged IsLangId; the list
            // subclass returns a fixed LangID column instead.
            get { return getLangIdColumn(Id); }
        }

        internal IEnumerable<ConfigTableColumnDef> LanguageCrossColumns
        {
            // Compares SpecialColumn for exact equality, so a definition whose flags combine
            // Language with another flag is left out.
            get { return GetColumnDefs().Where(c => c.SpecialColumn == SpecialColumnFlags.Language); }
        }

        internal string[] LanguageCrossColumnNames
        {
            get { return LanguageCrossColumns.Select(c => c.Name).ToArray(); }
        }

        public string[] FilterColumnNames
        {
            get
            {
                string[] filters;
                // Unlisted Ids get a new empty array instead of null, so callers can iterate
                // without a null check.
                return _filterColumnNames.TryGetValue(Id, out filters) ? filters : new string[0];
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// This is an iterator, so the schema lookups and LoadLanguages run only when it is
        /// enumerated. They run again on every enumeration, and each pass builds new definition
        /// objects.
        /// </summary>
        internal virtual IEnumerable<ConfigTableColumnDef> GetInitialColumnDefs()
        {
            // Return all key columns.
            IEnumerable<ConfigTableColumnDef> keyColumnDefs = KeyColumns.Select(c => ConfigTableColumnDef.GetForExisting(TableType, c.Name, c.GetConfigDataType(), true, false, false));
            // The last three arguments of GetForExisting are isReadOnly, isPrimaryKey and
            // isFilterable. Key columns therefore start read-only, and each is tagged LangKey for
            // ordering and locking.
            foreach (ConfigTableColumnDef keyColumnDef in keyColumnDefs)
            {
                keyColumnDef.SpecialColumn = SpecialColumnFlags.LangKey;
                yield return keyColumnDef;
            }

            // Include a Default column.
            ConfigDataType internalColumnDataType = InternalColumnInfo.GetConfigDataType();
            // The Default column takes the data type of the localized internal column, and so do
            // the language columns below.
            ConfigTableColumnDef defaultTableColumnDef = ConfigTableColumnDef.GetForExisting(TableType, DefaultLanguageName, internalColumnDataType, false, false, false);
            defaultTableColumnDef.SpecialColumn = SpecialColumnFlags.DefaultLanguage;
            yield return defaultTableColumnDef;

            // Include a column for each language in the new table.
            IEnumerable<LangTableColumnDef> languageColumnDefs = TableAdapter.LoadLanguages(onlyUseActive: false).Select(l => LangTableColumnDef.GetForExistingLanguageColumn(this, l, internalColumnDataType));
            // onlyUseActive: false includes inactive languages, so every known language gets a
            // column.
            foreach (LangTableColumnDef languageColumnDef in languageColumnDefs)
            {
                languageColumnDef.SpecialColumn = SpecialColumnFlags.Language;
                yield return languageColumnDef;
            }

            // Include a seqNo column.
            List<SeqNoInfo> seqNoInfos = SeqNoInfo.GetForLangTable(this);
            // Adds one read-only Number column per entry from SeqNoInfo.GetForLangTable, named by
            // its ColumnAlias; an empty list adds none.
            foreach (SeqNoInfo seqNoInfo in seqNoInfos)
            {
                ConfigTableColumnDef seqNoColumnDef = ConfigTableColumnDef.GetForExisting(TableType, seqNoInfo.ColumnAlias, ConfigDataType.Number, false, false, false);
                seqNoColumnDef.SpecialColumn = SpecialColumnFlags.LangSeqNo;
                seqNoColumnDef.IsReadOnly = true;
                yield return seqNoColumnDef;
            }
        }

        /// <summary>
        /// Describes the localization table's own layout rather than the grid: the LangID key
        /// first, then each schema column flagged IsLangLocalized, all created editable and
        /// non-key. Like GetInitialColumnDefs, it is a lazily run iterator.
        /// </summary>
        public IEnumerable<ConfigTableColumnDef> GetInternalColumnDefs()
        {
            // Key pseudocolumn:  LangID
            SchemaColumnInfo langIdColumnInfo = LangIdColumnInfo;
            ConfigTableColumnDef langIdColumnDef = ConfigTableColumnDef.GetForExisting(TableType, langIdColumnInfo.Name, langIdColumnInfo.GetConfigDataType(), false, false, false);
            langIdColumnDef.SpecialColumn = SpecialColumnFlags.LangKey;
            yield return langIdColumnDef;

            // Internal columnDefs start here.
            IEnumerable<ConfigTableColumnDef> internalColumnDefs = LocalizedInternalColumns.Select(c => ConfigTableColumnDef.GetForExisting(TableType, c.Name, c.GetConfigDataType(), false, false, false));
            foreach (ConfigTableColumnDef internalColumnDef in internalColumnDefs)
            {
                // Set explicitly to None so these definitions carry no special tag, unlike the
                // LangID key above.
                internalColumnDef.SpecialColumn = SpecialColumnFlags.None;
                yield return internalColumnDef;
            }
        }

        protected internal override void PostDecorateColumnDef(ConfigTableColumnDef columnDef)
        {
            // Every column gets no internal permissions. The assignment below replaces any
            // read-only value set while the definition was built.
            columnDef.InternalPermissions = ColumnPermissionsAllowed.None;
            // Example: in a ConfigLang the Default, key and sequence columns become read-only
            // while the language columns stay editable; in ConfigLangStrings every column stays
            // editable.
            columnDef.IsReadOnly = !(this is ConfigLangStrings)	// Always allow editing of strings, even when specific rows cannot be added/deleted.
                                   && (columnDef.SpecialColumn == SpecialColumnFlags.LangKey ||
                                        columnDef.SpecialColumn == SpecialColumnFlags.DefaultLanguage ||
                                        columnDef.SpecialColumn == SpecialColumnFlags.LangSeqNo);
        }

        private static IEnumerable<SchemaColumnInfo> getBaseTableKeyColumns(string langTableId)
        {
            return DatabaseSchemaHelper.GetTableKeyColumns(langTableId).Where(c => c.IsLangBaseTableKey);
        }

        private static IEnumerable<SchemaColumnInfo> getLocalizedInternalColumns(string langTableId)
        {
            return DatabaseSchemaHelper.GetTableColumns(langTableId).Where(c => c.IsLangLocalized);
        }

        private static SchemaColumnInfo getLangIdColumn(string langTableId)
        {
            return DatabaseSchemaHelper.GetTableColumns(langTableId).First(c => c.IsLangId);
        }

        #endregion

        #region ITreeViewTable Members

        public string TableDisplayName
        {
            // Example: "     Option : Descr", with five leading spaces.
            get { return _listNameLeftPadding + DisplayName; }
        }

        #endregion
    }
}
