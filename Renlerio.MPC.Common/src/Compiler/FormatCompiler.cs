namespace Renlerio.MPC.Common.Compiler
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Core.Utility.Collections;
    using DAL.Interfaces;
    using DAL.Services;
    using Renlerio.Core.Mpc.DataAccess;
    using Integration;

    /// <summary>
    ///     Compiles the distinct property formats into a JavaScript array, one format's reduced JSON a line. A
    ///     property's client format index is the position of its format in that array.
    /// </summary>
    public sealed class FormatCompiler : CompilerBase
    {
        public const string FormatFileName = "Formats.js";

        public const string JavaScriptFormatsVariable = "expFormats";

        private readonly DataConnectionInfo _db;

        private readonly IFormatCompilerDataService _dataService = new FormatCompilerDataService();

        public FormatCompiler(DataConnectionInfo db)
        {
            _db = db;
        }

        /// <summary>
        /// Writes the formats read from the database to the file.
        /// </summary>
        public override CompileResult Compile(string fileName)
        {
            var formats = _dataService.GetFormats(_db).Select(f => f.GetReducedJson()).Distinct(StringComparer.OrdinalIgnoreCase).ToList();

            using (var writer = new StreamWriter(fileName, false, Encoding.UTF8))
            {
                writer.WriteLine("var " + JavaScriptFormatsVariable + " = [");
                for (int i = 0; i < formats.Count; i++)
                    writer.WriteLine(formats[i] + (i < formats.Count - 1 ? "," : string.Empty));
                writer.WriteLine("];");
            }

            return new CompileResult { Success = OnNotify(new CompilerMessageEventArgs("Compiled " + formats.Count + " formats.")) };
        }

        /// <summary>
        /// Gets the compiled format file of the site.
        /// </summary>
        public static string GetFormatFile()
        {
            return WebPath.GetPath(WebPathEntry.SiteScriptsFolder, FormatFileName, WebPathType.Physical);
        }

        /// <summary>
        /// Reads a compiled format file back: each format's reduced JSON with its index in the array. A missing file
        /// has no formats.
        /// </summary>
        public static CaseInsensitiveDictionary<int> GetFormats(string fileName)
        {
            var formats = new CaseInsensitiveDictionary<int>();
            if (!File.Exists(fileName)) return formats;

            foreach (string line in File.ReadLines(fileName).Select(l => l.Trim()).Where(l => l.StartsWith("{")))
            {
                string json = line.TrimEnd(',');
                if (!formats.ContainsKey(json)) formats.Add(json, formats.Count);
            }
            return formats;
        }
    }
}
