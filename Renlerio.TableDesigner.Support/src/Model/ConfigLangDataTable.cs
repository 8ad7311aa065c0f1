/*
 * A plain DataTable subtype for localization data that adds only DataTable's two constructors.
 */
using System.Data;

namespace Renlerio.TableDesigner.Support.Model
{
    public class ConfigLangDataTable : DataTable
    {
        public ConfigLangDataTable()
        {
        }

        public ConfigLangDataTable(string tableName)
                : base(tableName)
        {
        }
    }
}
