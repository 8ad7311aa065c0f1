namespace Renlerio.Common.Web.Services
{
    using System;
    using System.IO;
    using System.Text;
    using System.Web.Services.Protocols;
    using Renlerio.Common.Utility;

    /// <summary>
    /// Provides SOAP message logging for web services
    /// </summary>
    public sealed class SoapMonitorExtension : SoapExtension
    {
        private Stream _origStream;

        private Stream _customStream;

        private SoapMonitorParams _params;

        private class SoapMonitorParams
        {
            public string OutputFileName = null;

            public string Description = null;
        }
        
        /// <summary>
        /// Uses the method to obtain any values passed in by the custom attribute. 
        /// This method is only called on instances tied to a specific method. (When 
        /// associated with a class, only <see cref="GetInitializer(System.Type)" /> is called.)
        /// </summary>
        /// <param name="methodInfo">The method we are working with.</param>
        /// <param name="attribute">This contains any variable information that passed when the attribute was applied.</param>
        /// <returns>Returns an object that will be cached by ASP.NET and handed back in a call to <see cref="Initialize(object)"/>.</returns>
        public override object GetInitializer(LogicalMethodInfo methodInfo, SoapExtensionAttribute attribute)
        {
            SoapMonitorParams soapParams = new SoapMonitorParams()
            {
                OutputFileName = System.Environment.ExpandEnvironmentVariables(((SoapMonitorExtensionAttribute)attribute).FileName),
                Description = ((SoapMonitorExtensionAttribute)attribute).Description
            };

            return soapParams;
        }

        // Return an initializer when SoapExtension is applied to a WebService class
        /// <summary>
        /// Returns an initializer for applications that apply the extension at the Web services class level.
        /// </summary>
        /// <param name="serviceType">The type of the Web service class.</param>
        /// <returns>Returns an initialization value cached by ASP.NET.</returns>
        public override object GetInitializer(Type serviceType)
        {
            SoapMonitorParams soapParams = new SoapMonitorParams()
            {
                OutputFileName = @"C:\" + serviceType.FullName + @".log",
                Description = null
            };

            return soapParams;
        }

        /// <summary>
        /// Receives the cache from the <see cref="GetInitializer(System.Type)" /> method and allows 
        /// the opportunity to use it in an instance constructor.
        /// </summary>
        /// <param name="initializer">The cached object returned by <see cref="GetInitializer(System.Type)"/>.</param>
        public override void Initialize(object initializer)
        {
            _params = (SoapMonitorParams)initializer;
        }

        /// <summary>
        /// Stores the stream the moment it is seen and substitutes it before passing SOAP messages over the wire. 
        /// It is also used in more complex data flow scenarios.
        /// </summary>
        /// <param name="stream">The original stream that contains the data to be processed (the bits to be transmitted over the wire).</param>
        /// <returns>A writable/readable stream used to provide data to ASP.NET framework or to perform additional processing on the stream provided by the previous SOAP extension in the chain.</returns>
        public override Stream ChainStream(Stream stream)
        {
            // ASP.NET is handed a memory stream so the message can be read for logging and then
            // forwarded. The stages that follow must copy data between the two streams in the
            // correct direction.
            _origStream = stream;
            _customStream = new MemoryStream();
            return _customStream;
        }

        /// <summary>
        /// Processes the SOAP messages at the AfterSerialize and BeforeDeserialize stages and writes output to a
        /// specified stream. Processing is largely a matter of copying the contents of the SOAP message to be
        /// transmitted to the stream. When called in the <see cref="SoapMessageStage.BeforeDeserialize"/> stage,
        /// the contents are first read before written to the new stream. Other stages are ignored.
        /// </summary>
        /// <param name="message">A <see cref="SoapMessage"/> that derives from the base class and has one the four stages set upon it.</param>
        public override void ProcessMessage(SoapMessage message)
        {
            switch (message.Stage)
            {
                case SoapMessageStage.BeforeSerialize:
                    break;
                case SoapMessageStage.AfterSerialize:
                    writeOutput(message);
                    break;
                case SoapMessageStage.BeforeDeserialize:
                    writeInput(message);
                    break;
                case SoapMessageStage.AfterDeserialize:
                    break;
            }
        }

        private void writeOutput(SoapMessage message)
        {
            //  write the memory stream to the log.
            _customStream.Position = 0;

            try
            {
                StringBuilder output = new StringBuilder();

                output.AppendFormat(
                    "\r\n----- OUTPUT {0} ({1}) at {2}", 
                    message is SoapClientMessage ? "SoapRequest" : "SoapResponse", 
                    message.GetType().Name, 
                    DateTime.Now);

                output.AppendFormat("----- {0}", message.Stage);

                if (_params.Description != null)
                {
                    output.AppendFormat("----- {0}", _params.Description);
                }

                using (FileStream fsLog = getFile())
                {
                    StreamWriter messageWriter = new StreamWriter(fsLog);

                    messageWriter.WriteLine(output.ToString());
                    messageWriter.Flush();

                    copyStream(_customStream, fsLog);

                    messageWriter.Close();
                }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error writing data to " + _params.OutputFileName + " in SoapMonitorExtension.writeOutput()");
            }
            finally
            {
                // The message is forwarded to the real stream even if logging failed; without this
                // copy nothing would be sent.
                _customStream.Position = 0;
                copyStream(_customStream, _origStream);
            }
        }

        private void writeInput(SoapMessage message)
        {
            // Incoming data is copied into the memory stream before deserialization, which then
            // reads from there.
            copyStream(_origStream, _customStream);

            try
            {
                StringBuilder output = new StringBuilder();

                output.AppendFormat(
                    "\r\n----- INPUT {0} ({1}) at {2}", 
                    message is SoapClientMessage ? "SoapResponse" : "SoapRequest", 
                    message.GetType().Name, 
                    DateTime.Now);

                output.AppendFormat("----- {0}", message.Stage);

                if (_params.Description != null)
                {
                    output.AppendFormat("----- {0}", _params.Description);
                }

                using (FileStream fsLog = getFile())
                {
                    StreamWriter messageWriter = new StreamWriter(fsLog);

                    messageWriter.WriteLine(output.ToString());
                    messageWriter.Flush();

                    _customStream.Position = 0;
                    copyStream(_customStream, fsLog);

                    messageWriter.Close();
                }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "Error writing data to " + _params.OutputFileName + " in SoapMonitorExtension.writeInput()");
            }
            finally
            {
                // The stream is rewound so that deserialization starts at the beginning of the
                // message.
                _customStream.Position = 0;
            }
        }

        private FileStream getFile()
        {
            // Append mode with shared read access lets several messages go into one file while it
            // can still be viewed.
            return new FileStream(_params.OutputFileName, FileMode.Append, FileAccess.Write, FileShare.Read);
        }

        private static void copyStream(Stream src, Stream dst)
        {
            // The reader and writer are not disposed, because disposing them would close the
            // underlying streams. The copy also appends a newline to the message.
            TextReader tr = new StreamReader(src);
            TextWriter tw = new StreamWriter(dst);

            tw.WriteLine(tr.ReadToEnd());
            tw.Flush();
        }
    }
}
