using System;
using FarPoint.Web.Spread;
using FarPoint.Web.Spread.Model;

namespace Renlerio.MPC.Common.WebUpload
{
	/// <summary>
	/// A spreadsheet upload failure that stops the import, such as a file or sheet that cannot be read.
	/// </summary>
	[Serializable]
	public class WebUploaderException : Exception
	{
		public WebUploaderException(string message, Exception innerException = null)
			: base(message, innerException)
		{
		}
	}

	/// <summary>
	/// A spreadsheet upload failure tied to one cell: the message type and the cell reference (e.g. "B7")
	/// are reported with the message.
	/// </summary>
	[Serializable]
	public class WebUploaderCellException : WebUploaderException
	{
		public WebUploaderCellException(string message, Exception innerException = null)
			: base(message, innerException)
		{
		}

		public UploaderMessageType Type { get; set; }

		/// <summary>
		/// The Excel cell the failure belongs to (optional).
		/// </summary>
		[field: NonSerialized]
		public Cell SourceCell { get; set; }

		/// <summary>
		/// The A1 reference of <see cref="SourceCell"/>; null without a cell.
		/// </summary>
		public string SourceCellStr => SourceCell?.ToString(ReferenceStyle.A1);
	}
}
