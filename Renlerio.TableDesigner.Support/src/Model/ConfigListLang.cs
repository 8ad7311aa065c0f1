/*
 * Localization model for a ConfigList whose column layout is built in code rather than read from
 * the schema. It has a single _ID_ uniqueidentifier key, a LangID nvarchar(15) key, and one
 * nullable nvarchar(255) column per detail column of the base list. Its Id and base table name
 * come from the list, and its own table and view names are the base names plus the _Lang suffix.
 * Creating the schema and view, checking existence, renaming and deleting are all passed to the
 * table adapter, which receives this instance.
 */
using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Mpc.DataAccess.Schema;

namespace Renlerio.TableDesigner.Support.Model
{
    [System.Diagnostics.DebuggerDisplay("{FriendlyTableName} (lang)")]
    public class ConfigListLang : ConfigLang
    {
        #region Static members

        /// <summary>
        /// Every instance shares this array, and KeyColumns returns it directly.
        /// </summary>
        private static readonly SchemaColumnInfo[] _keyColumns = new []
        {
            new SchemaColumnInfo
            {
                Name = "_ID_",
                DataType = "uniqueidentifier",
                IsKey = true,
                IsNullable = false
            }
        };

        /// <summary>
        /// Uses the LangIdDataType constant declared below; constants are compile-time values, so
        /// the order of these fields does not matter.
        /// </summary>
        private static readonly SchemaColumnInfo _langIdColumnInfo = new SchemaColumnInfo
        {
            Name = "LangID",
            DataType = LangIdDataType,
            IsKey = true,
            IsNullable = false
        };

        public const string LangIdDataType = "nvarchar(15)";
        internal const string ListDetailDataType = "nvarchar(255)";

        #endregion Static members

        #region Construction

        /// <summary>
        /// Passes null as the internal column, so this instance is not tied to one detail column
        /// and its DisplayName ends with " : ".
        /// </summary>
        internal ConfigListLang(ConfigTableAdapter tableAdapter, ConfigList configList) : base(tableAdapter, configList.Id, configList.InternalTableName, null)
        {
            BaseList = configList;
            BaseViewName = configList.InternalViewName;
        }

        protected ConfigListLang(ConfigTableAdapter tableAdapter, ConfigList configList, string detailColumnName)
            : base(tableAdapter, configList.Id, configList.InternalTableName, detailColumnName)
        {
            BaseList = configList;
            BaseViewName = configList.InternalViewName;
        }

        #endregion

		#region ConfigListLang properties

	    public ConfigList BaseList { get; private set; }

        public string BaseViewName { get; private set; }

        internal string InternalViewName
        {
            get { return TableAdapter.Provider.GetInternalTableName(this, forView: true); }
        }

        internal override IEnumerable<SchemaColumnInfo> KeyColumns
        {
            get { return _keyColumns; }
        }

        internal override IEnumerable<SchemaColumnInfo> LocalizedInternalColumns
        {
            // Reads the list's detail columns again on each access, and reports every one as a
            // nullable nvarchar(255) column whatever its type in the list.
            get { return BaseList.GetDetailColumns().Select(c => GetListColumnInfo(c.Name)); }
        }

        internal override SchemaColumnInfo LangIdColumnInfo
        {
            get { return _langIdColumnInfo; }
        }

        internal override SchemaColumnInfo SeqNoColumnInfo
        {
            get { return null; }
        }

        #endregion

        #region ConfigListLang methods

        /// <summary>
        /// Return true if the underlying database table exists.
        /// </summary>
        public bool HasSchema()
        {
            return TableAdapter.ListLangTableExists(this);
        }

        /// <summary>
        /// Return true if any localized data is actually stored in the table.
        /// </summary>
        public bool HasLocalizations()
        {
            return TableAdapter.ListLangDataExists(this);
        }

        /// <summary>
        /// Create the table if it doesn't already exist.
        /// </summary>
        public void CreateSchema()
        {
            TableAdapter.CreateListLangSchema(this);
        }

        /// <summary>
        /// Create or update the localization view corresponding to the current instance.
        /// </summary>
        public void CreateView()
        {
            TableAdapter.CreateListLangView(this);
        }

        /// <summary>
        /// Example: newBaseTableName "Colors" gives "Colors_Lang". The adapter is called before the
        /// fields change, so it still sees the old Id and names; if the call throws, the instance
        /// keeps them.
        /// </summary>
        public void Rename(string newId, string newBaseTableName, string newBaseViewName)
        {
            string newInternalName = BuildInternalName(newBaseTableName);
            TableAdapter.RenameListLang(this, newInternalName);

            // Necessary in case BaseTableAdapter is nominated for delete after this call.
            Id = newId;
            BaseTableName = newBaseTableName;
            BaseViewName = newBaseViewName;
        }

        /// <summary>
        /// Drop the localization view from the database.
        /// </summary>
        public void DeleteView()
        {
            TableAdapter.DeleteListLangView(this);
        }

        /// <summary>
        /// Drop the table from the database.
        /// </summary>
        public void DeleteSchema()
        {
            TableAdapter.DeleteListLangSchema(this);
        }

		#endregion

        #region Static methods

        protected static SchemaColumnInfo GetListColumnInfo(string columnName)
        {
            return new SchemaColumnInfo
            {
                Name = columnName,
                DataType = ListDetailDataType,
                IsKey = false,
                IsNullable = true
            };
        }

        public static string GetInternalName(ConfigListLang listLangTable, bool forView)
        {
            // Example: BaseViewName "ColorsView" with forView true gives "ColorsView_Lang".
            return BuildInternalName(forView ? listLangTable.BaseViewName : listLangTable.BaseTableName);
        }

        public static string BuildInternalName(string baseTableName)
        {
            return baseTableName + LangInternalNameSuffix;
        }

        #endregion
    }
}
