/*
 * Localization model for one detail column of a ConfigList. Its grid has no key columns: it has a
 * Default column and one column per language, all typed like the list's ListValue column, followed
 * by a single read-only Seq# column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Mpc.DataAccess.Schema;

namespace Renlerio.TableDesigner.Support.Model
{
    [System.Diagnostics.DebuggerDisplay("{DisplayName}")]
    public class ConfigListLangDetail : ConfigListLang
    {
        #region Construction

        internal ConfigListLangDetail(ConfigTableAdapter tableAdapter, ConfigList configList, string detailColumnName) : base(tableAdapter, configList, detailColumnName)
        {
        }

        #endregion

        #region ConfigListLangDetail properties

        internal override SchemaColumnInfo InternalColumnInfo
        {
            // Built in code as a nullable nvarchar(255) column named after the detail column, not
            // looked up in the schema.
            get { return GetListColumnInfo(InternalColumnName); }
        }

        #endregion

        #region ConfigListLangDetail methods

        /// <summary>
        /// Because this is an iterator, the exception for a null column is raised on the first
        /// MoveNext, not when the method is called.
        /// </summary>
        internal override IEnumerable<ConfigTableColumnDef> GetInitialColumnDefs()
        {
            if (InternalColumnName == null)
            {
                throw new InvalidOperationException("Unable to get column definitions--the current instance is not column-specific.");
            }

            var baseListColumnDefs = BaseList.GetColumnDefs();
            // First throws InvalidOperationException when no definition has the ListValue flag;
            // HasFlag also matches definitions that carry other flags alongside it.
            var baseListValueColDef = baseListColumnDefs.First(c => c.SpecialColumn.HasFlag(SpecialColumnFlags.ListValue));

            // Create a column for the Default language.
            ConfigTableColumnDef defaultColumnDef = ConfigTableColumnDef.GetForExisting(
                    TableType, DefaultLanguageName, baseListValueColDef.DataType, isReadOnly: false, isPrimaryKey: false, isFilterable: false);
            defaultColumnDef.SpecialColumn = SpecialColumnFlags.DefaultLanguage;
            yield return defaultColumnDef;

            // Include a column for each language in the new table.
            IEnumerable<LangTableColumnDef> languageColumnDefs = TableAdapter.LoadLanguages(onlyUseActive: false).Select(l => LangTableColumnDef.GetForExistingLanguageColumn(this, l, baseListValueColDef.DataType));
            // Includes inactive languages, as the base class does.
            foreach (LangTableColumnDef languageColumnDef in languageColumnDefs)
            {
                languageColumnDef.SpecialColumn = SpecialColumnFlags.Language;
                yield return languageColumnDef;
            }

            // Add a seqNo column for bookkeeping.
            ConfigTableColumnDef seqNoColumnDef = ConfigTableColumnDef.GetForExisting(
                    TableType, "Seq#", ConfigDataType.Number, isReadOnly: false, isPrimaryKey: false, isFilterable: false);
            // Unlike the base class, there is exactly one sequence column; it is created editable
            // and then set to read-only.
            seqNoColumnDef.SpecialColumn = SpecialColumnFlags.LangSeqNo;
            seqNoColumnDef.IsReadOnly = true;
            yield return seqNoColumnDef;
        }

        #endregion
    }
}
