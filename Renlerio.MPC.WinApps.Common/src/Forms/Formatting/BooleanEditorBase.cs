using System;

namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
	/// <summary>
	/// Base of the boolean format editors: the sample ("true"/"false", "yes"/"no", a number: non-zero is
	/// true) is read as a boolean and goes to ApplyFormat.
	/// </summary>
	public class BooleanEditorBase : FormatEditorBase
	{
		public override object DefaultSampleValue { get { return "true"; } }

		protected sealed override object FormatSampleImpl(string sampleValue)
		{
			return ApplyFormat(parse(sampleValue));
		}

		/// <summary>
		/// Formats the value as the editor's format would; the base shows True or False.
		/// </summary>
		protected virtual object ApplyFormat(bool value)
		{
			return value.ToString(Culture);
		}

		private static bool parse(string value)
		{
			string s = (value ?? string.Empty).Trim();
			if (bool.TryParse(s, out bool b))
				return b;
			if (double.TryParse(s, out double d))
				return d != 0;
			return s.Equals("yes", StringComparison.OrdinalIgnoreCase) || s.Equals("y", StringComparison.OrdinalIgnoreCase);
		}
	}
}
