namespace Renlerio.MPC.WinApps.Common.Forms.Formatting
{
	/// <summary>
	/// Base of the text format editors: the sample text goes to ApplyFormat as it is.
	/// </summary>
	public class TextEditorBase : FormatEditorBase
	{
		public override object DefaultSampleValue { get { return "Sample Text"; } }

		protected sealed override object FormatSampleImpl(string sampleValue)
		{
			return ApplyFormat(sampleValue ?? string.Empty);
		}

		/// <summary>
		/// Formats the sample as the editor's format would; the base shows it unchanged.
		/// </summary>
		protected virtual object ApplyFormat(string value)
		{
			return value;
		}
	}
}
