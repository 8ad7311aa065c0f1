/*
 * Reads the file path of an .mdb database out of an OLE DB connection string.
 */
using System;
using System.Text.RegularExpressions;

namespace Renlerio.TableDesigner.Support.DatabaseHelpers
{
    ///<summary>
    ///Contains helpers for working with .mdb database files.
    ///</summary>
    internal static class MdbCommon
    {
        /// <summary>
        /// Case-insensitive; captures everything after the first Data Source= up to the next
        /// semicolon or the end, so Data Source=a.mdb;Mode=1 gives a.mdb.
        /// </summary>
        private static readonly Regex _regexDatabase = new Regex(@"Data Source=(?'DBPATH'[^;]+);?", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.ExplicitCapture);

        public static string ExtractMdbPath(string connectionString)
        {
            var match = _regexDatabase.Match(connectionString);

            if (match.Success) return match.Groups["DBPATH"].Value;
            // Reached when there is no Data Source entry, or when its value is empty, because the
            // group needs at least one character.
            throw new InvalidOperationException("Unable to extract database path from connection string:  " + connectionString);
        }
    }
}
