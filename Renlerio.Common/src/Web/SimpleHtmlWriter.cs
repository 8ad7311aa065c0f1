namespace Renlerio.Common.Web
{
    using System;
    using System.IO;
    using System.Text;
    using System.Web.UI;

    /// <summary>
    /// Encapsulates a <see cref="StringBuilder"/> and <see cref="HtmlTextWriter"/> into a single disposable object.
    /// </summary>
    public sealed class SimpleHtmlWriter : IDisposable
    {
        private readonly StringWriter _innerWriter;
        private readonly HtmlTextWriter _htw;

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleHtmlWriter"/> class.
        /// </summary>
        public SimpleHtmlWriter()
        {
            _innerWriter = new StringWriter();

            // Empty indent and newline strings make the writer produce compact HTML with no
            // whitespace between tags.
            this._htw = new HtmlTextWriter(this._innerWriter, string.Empty)
            {
                NewLine = string.Empty
            };
        }

        /// <summary>
        /// Gets the <see cref="HtmlTextWriter"/> which allows the caller to write HTML.
        /// </summary>
        public HtmlTextWriter Writer
        {
            get
            {
                return this._htw;
            }
        }

        /// <summary>
        /// Gets the text produced from the contained <see cref="HtmlTextWriter"/>.
        /// </summary>
        /// <returns>The string value containing all text produced so far.</returns>
        public string GetText()
        {
            // The HtmlTextWriter buffers its output, so it is flushed before the inner
            // StringWriter's buffer is read.
            this._htw.Flush();
            return this._innerWriter.GetStringBuilder().ToString();
        }

        /// <summary>
        /// Disposes the underlying <see cref="HtmlTextWriter"/>.
        /// </summary>
        public void Dispose()
        {
            if (this._htw != null)
            {
                this._htw.Dispose();
            }
        }
    }
}
