using System;
using System.IO;
using System.Linq;
using Renlerio.TableDesigner.Support.Util;

namespace Renlerio.Examples
{
    /// <summary>
    /// tabledesigner FILE: reads a list's SQL source from the file and prints the columns the list
    /// would get (007's SqlParser through ScriptDom) with each name's status as a design-table
    /// column name (NameValidator).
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
            var columns = SqlParser.ExtractColumns(File.ReadAllText(args[0])).ToList();
            if (columns.Count == 0)
            {
                Console.Error.WriteLine("not a SELECT statement: " + string.Join("; ", SqlParser.ParsingErrors.Select(e => e.Message)));
                return 1;
            }
            foreach (var column in columns)
                Console.WriteLine("{0,-20} {1}", column, NameValidator.CheckColumnName(column));
            return 0;
        }
    }
}
