namespace Renlerio.Common.Web.Services
{
    using System;
    using System.IO;
    using System.Web.Services.Protocols;

    /// <summary>
    /// Placed the SOAP monitoring extension attribute to capture
    /// SOAP messages as they are processed.
    /// </summary>
    public sealed class SoapMonitorExtensionAttribute : SoapExtensionAttribute
    {
        /// <summary>
        /// The backing field for <see cref="Priority"/>.
        /// </summary>
        private int _priority = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="SoapMonitorExtensionAttribute"/> class.
        /// </summary>
        /// <param name="fileName">The name of the file to log to.</param>
        public SoapMonitorExtensionAttribute(string fileName)
        {
            // The file name is always placed under the default log folder, and the path is
            // expanded later by the extension.
            this.FileName = Path.Combine(NamedPath.DefaultLogPath, fileName);
        }
        
        /// <summary>
        /// Gets the type of the attribute.
        /// </summary>
        public override Type ExtensionType
        {
            get { return typeof(SoapMonitorExtension); }
        }

        /// <summary>
        /// Gets or sets the order of the extension that processes relative to other extensions. 
        /// </summary>
        public override int Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }

        /// <summary>
        /// Gets or sets the name of the file to log SOAP messages to.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets optional description text to place in the file
        /// to identify different SOAP messages logged to the file.
        /// </summary>
        public string Description { get; set; }  
    }
}
