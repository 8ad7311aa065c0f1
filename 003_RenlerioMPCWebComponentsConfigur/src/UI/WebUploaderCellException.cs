using System;
using Renlerio.MPC.Common.WebUpload;

namespace Renlerio.MPC.WebComponents.Configurator.UI
{
    /// <summary>
    /// A spreadsheet upload failure tied to one cell: the message type and the cell reference (e.g. "B7")
    /// are reported with the message.
    /// </summary>
    [Serializable]
    public class WebUploaderCellException : Exception
    {
        public WebUploaderCellException(UploaderMessageType type, string message, string sourceCellStr, Exception innerException = null)
            : base(message, innerException)
        {
            Type = type;
            SourceCellStr = sourceCellStr;
        }

        public UploaderMessageType Type { get; }

        public string SourceCellStr { get; }
    }
}
