/*
 * Localization model for the strings table. It is fixed to CT_String_Lang over CT_String with the
 * Value column, is shown as "Strings", allows rows to be added and deleted, and has no sequence
 * column.
 */
using System.Collections.Generic;
using Renlerio.Core.Mpc.DataAccess.Schema;

namespace Renlerio.TableDesigner.Support.Model
{
    public class ConfigLangStrings : ConfigLang
    {
        public const string ValueColumnName = "Value";

        #region Construction

        internal ConfigLangStrings(ConfigTableAdapter tableAdapter)
                : base(tableAdapter, "CT_String_Lang", "CT_String", ValueColumnName)
        {
        }

        #endregion

        #region ConfigLang overrides

        /// <summary>
        /// Temporarily public so that ConfigTableDataAdapter can create a KeyValuePair instance.
        /// </summary>
        public override string DisplayName => "Strings";

        public override bool CanAddDeleteRows => true;

        internal override SchemaColumnInfo SeqNoColumnInfo => null;

        #endregion

        #region ConfigLangStrings methods

        /// <summary>
        /// Returns every schema column of the CT_String base table, not only the localized ones.
        /// </summary>
        internal IEnumerable<SchemaColumnInfo> GetNonLangColumns()
        {
            return DatabaseSchemaHelper.GetTableColumns(BaseTableName);
        }

        #endregion
    }
}
