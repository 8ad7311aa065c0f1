namespace Renlerio.TableDesigner.Support.Model
{
    /// <summary>
    /// The column of a lang table that holds one language's translations; it is named after the
    /// language id and typed like the column it translates.
    /// </summary>
    public class LangTableColumnDef : ConfigTableColumnDef
    {
        private LangTableColumnDef(ConfigTableType tableType, LanguageInfo language, ConfigDataType dataType)
            : base(tableType, language.LangId, dataType, false, false, false, false, null, false)
        {
        }

        internal static LangTableColumnDef GetForExistingLanguageColumn(ConfigLang langTable, LanguageInfo language, ConfigDataType dataType)
        {
            return new LangTableColumnDef(langTable.TableType, language, dataType);
        }
    }
}
