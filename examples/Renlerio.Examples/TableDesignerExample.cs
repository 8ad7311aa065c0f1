using System;
using System.IO;
using System.Linq;
using Renlerio.Core.Utility;
using Renlerio.TableDesigner.Support;
using Renlerio.TableDesigner.Support.Model;
using Renlerio.TableDesigner.Support.Providers;

namespace Renlerio.Examples
{
    /// <summary>
    /// tabledesigner FILE: reads a list from the file (first line its id, then one column a line as
    /// Name:DataType, the value column first and the detail columns after it) and prints the DDL of
    /// its table and view as 007's SqlGenerator builds them for a new list (publish set 7).
    /// </summary>
    public static class TableDesignerExample
    {
        public static int Run(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: tabledesigner FILE");
                return 2;
            }
            var lines = File.ReadAllLines(args[0]).Where(l => l.Trim().Length > 0).ToArray();
            var columnSpecs = lines.Skip(1).Select(l => l.Split(':'))
                .Select(p => new { Name = p[0].Trim(), DataType = (ConfigDataType)Enum.Parse(typeof(ConfigDataType), p[1].Trim(), true) }).ToList();
            var list = ConfigList.GetForCreation(null, lines[0].Trim(), ConfigTableSource.None, columnSpecs[0].DataType, columnSpecs[0].Name, ListDependencyBehavior.AutoSelect, null);
            var columns = list.GetInitialColumnDefs();
            columns.AddRange(columnSpecs.Skip(1).Select(c => ConfigTableColumnDef.GetForNew(list, c.Name, c.DataType)));
            try
            {
                columns.ForEach(c => c.Validate(true));
            }
            catch (UserNotifyException ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
            string tableName = ConfigTableProviderBase.BuildInternalTableName(list, "0007");
            Console.WriteLine(SqlGenerator.CreateTable(list.Id, "[dbo]", tableName, true, false, columns));
            Console.WriteLine(SqlGenerator.CreateView("[dbo]", tableName, ConfigTableProviderBase.BuildInternalTableName(list, "0007", forView: true), columns));
            return 0;
        }
    }
}
