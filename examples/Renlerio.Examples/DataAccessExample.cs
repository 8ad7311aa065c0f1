using System;
using System.IO;
using System.Linq;
using Renlerio.Core.Mpc.DataAccess;

namespace Renlerio.Examples
{
    /// <summary>
    /// dataaccess FILE: prints the INSERT statement 008 builds from a file whose first line names
    /// the table, whose second line lists the columns as Name:DataType, and whose further lines
    /// hold one row each (values separated by '|'; an empty value keeps the column's default).
    /// </summary>
    public static class DataAccessExample
    {
        public static int Run(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: dataaccess FILE");
                return 2;
            }
            var lines = File.ReadAllLines(args[0]).Where(l => l.Trim().Length > 0).ToArray();
            var fields = lines[1].Split(',')
                .Select(c => c.Split(':'))
                .Select(p => new FieldData(p[0].Trim(), (DataType)Enum.Parse(typeof(DataType), p[1].Trim(), true), null))
                .ToArray();
            var insert = new InsertStatement(lines[0].Trim(), fields);
            for (int r = 2; r < lines.Length; r++)
            {
                var row = r == 2 ? insert.CurrentFieldValueList : insert.AddFieldValueList();
                foreach (var value in lines[r].Split('|'))
                {
                    if (value.Length == 0) row.Skip();
                    else row.Add(value);
                }
            }
            Console.WriteLine(insert.Build());
            return 0;
        }
    }
}
