using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Renlerio.MPC.WinApps.Common.Data
{
	/// <summary>
	/// Reads the database scripts kept under the script path.
	/// </summary>
	public static class ScriptEngine
	{
		private static readonly Regex _goLine = new Regex(@"^\s*GO\s*$", RegexOptions.IgnoreCase);
		private static readonly Regex _printLine = new Regex(@"^\s*PRINT\s+N?'((?:[^']|'')*)'\s*;?\s*$", RegexOptions.IgnoreCase);

		/// <summary>
		/// Splits scriptPath\scriptFileName into its batches (the text between GO lines) and returns
		/// the text of each batch the filter accepts, in file order. A batch whose first non-blank
		/// line is PRINT 'caption' takes that message as its Caption and leaves the line out of its
		/// text, so a batch holding CREATE FUNCTION/PROCEDURE can be run on its own; other batches
		/// have no caption.
		/// </summary>
		public static IEnumerable<string> ReadScriptFragments(DatabaseType dbType, string scriptPath, string scriptFileName, Func<ScriptFragment, bool> filter)
		{
			if (dbType != DatabaseType.Sql)
				throw new ArgumentException("Only SQL Server scripts (GO-separated batches) are read as fragments.", nameof(dbType));

			var fragments = new List<ScriptFragment>();
			string caption = null;
			var text = new StringBuilder();
			bool blank = true;
			foreach (string line in File.ReadAllLines(Path.Combine(scriptPath, scriptFileName)))
			{
				if (_goLine.IsMatch(line))
				{
					fragments.Add(new ScriptFragment(caption, text.ToString()));
					caption = null;
					text.Clear();
					blank = true;
					continue;
				}

				Match print = blank ? _printLine.Match(line) : Match.Empty;
				if (print.Success)
					caption = print.Groups[1].Value.Replace("''", "'");
				else
					text.AppendLine(line);
				blank = blank && line.Trim().Length == 0;
			}
			if (caption != null || text.ToString().Trim().Length > 0)
				fragments.Add(new ScriptFragment(caption, text.ToString()));

			foreach (ScriptFragment fragment in fragments)
			{
				if (filter(fragment))
					yield return fragment.Text;
			}
		}
	}

	/// <summary>
	/// One batch of a script file and the caption its opening PRINT gives it.
	/// </summary>
	public sealed class ScriptFragment
	{
		internal ScriptFragment(string caption, string text)
		{
			Caption = caption;
			Text = text;
		}

		public string Caption { get; }
		public string Text { get; }
	}
}
