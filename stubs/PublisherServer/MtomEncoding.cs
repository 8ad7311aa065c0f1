// Stands for the Publisher service's MTOM endpoint (see PublisherServer.cs): the message encoding its
// clients' BasicHttpBinding with WSMessageEncoding.Mtom speaks.
using System;
using System.IO;
using System.Linq;
using System.ServiceModel.Channels;
using System.Text;
using System.Xml;

namespace Renlerio.Stubs.PublisherServer
{
    /// <summary>
    /// Reads the MTOM requests that the publisher's clients send (PubServiceUtil's MTOM binding) as Mono's WCF
    /// writes them (the MIME headers with the boundary at the start of the body) and answers in MTOM with the
    /// boundary in the HTTP content type, which Mono's MTOM reader needs.
    /// </summary>
    public sealed class MtomEncodingBindingElement : MessageEncodingBindingElement
    {
        public override MessageVersion MessageVersion { get; set; } = MessageVersion.Soap11;
        public override MessageEncoderFactory CreateMessageEncoderFactory() => new Factory();
        public override BindingElement Clone() => new MtomEncodingBindingElement();
        public override IChannelListener<TChannel> BuildChannelListener<TChannel>(BindingContext context)
        {
            context.BindingParameters.Add(this);
            return context.BuildInnerChannelListener<TChannel>();
        }
        public override bool CanBuildChannelListener<TChannel>(BindingContext context) => context.CanBuildInnerChannelListener<TChannel>();
        /// <summary>
        /// MessageVersion is fixed to SOAP 1.1 here and in the factory and encoder, whatever the
        /// setter receives, while WCF's MTOM binding element uses the version it is given.
        /// </summary>
        public override T GetProperty<T>(BindingContext context) => typeof(T) == typeof(MessageVersion) ? (T)(object)MessageVersion.Soap11 : context.GetInnerProperty<T>();

        private sealed class Factory : MessageEncoderFactory
        {
            private readonly Encoder _encoder = new Encoder();
            public override MessageEncoder Encoder => _encoder;
            public override MessageVersion MessageVersion => MessageVersion.Soap11;
        }

        private sealed class Encoder : MessageEncoder
        {
            private const string Boundary = "publisher-replacement-part";
            private const string Start = "<root@publisher>";
            private readonly MessageEncoder _mtom = create(new MtomMessageEncodingBindingElement(MessageVersion.Soap11, Encoding.UTF8));
            private readonly MessageEncoder _text = create(new TextMessageEncodingBindingElement(MessageVersion.Soap11, Encoding.UTF8));

            private static MessageEncoder create(MessageEncodingBindingElement element)
            {
                // Raises every reader quota to its maximum, above the lower WCF defaults, so large
                // messages are not rejected.
                XmlDictionaryReaderQuotas.Max.CopyTo(element is MtomMessageEncodingBindingElement mtom ? mtom.ReaderQuotas : ((TextMessageEncodingBindingElement)element).ReaderQuotas);
                return element.CreateMessageEncoderFactory().Encoder;
            }

            public override string ContentType => $"multipart/related; type=\"application/xop+xml\"; boundary=\"{Boundary}\"; start=\"{Start}\"; start-info=\"text/xml\"";
            public override string MediaType => "multipart/related";
            public override MessageVersion MessageVersion => MessageVersion.Soap11;
            /// <summary>
            /// Accepts any content type, whereas WCF's encoders report only their own media types
            /// as supported.
            /// </summary>
            public override bool IsContentTypeSupported(string contentType) => true;

            public override Message ReadMessage(ArraySegment<byte> buffer, BufferManager bufferManager, string contentType)
                => ReadMessage(new MemoryStream(buffer.Array, buffer.Offset, buffer.Count), int.MaxValue, contentType);

            public override Message ReadMessage(Stream stream, int maxSizeOfHeaders, string contentType)
            {
                var body = new MemoryStream();
                stream.CopyTo(body);
                var bytes = body.ToArray();
                // The MIME headers with the boundary come at the start of the body, not in the HTTP header.
                if (contentType == null || !contentType.Contains("boundary"))
                {
                    var text = Encoding.ASCII.GetString(bytes, 0, Math.Min(bytes.Length, 4096));
                    var end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                    foreach (var line in text.Substring(0, end).Split(new[] { "\r\n" }, StringSplitOptions.None))
                        if (line.StartsWith("Content-Type:", StringComparison.OrdinalIgnoreCase))
                            contentType = line.Substring("Content-Type:".Length).Trim();
                    bytes = new ArraySegment<byte>(bytes, end + 4, bytes.Length - end - 4).ToArray();
                }
                return _mtom.ReadMessage(new MemoryStream(bytes), maxSizeOfHeaders, contentType);
            }

            public override ArraySegment<byte> WriteMessage(Message message, int maxMessageSize, BufferManager bufferManager, int messageOffset)
            {
                var ms = new MemoryStream();
                WriteMessage(message, ms);
                var bytes = ms.ToArray();
                var buffer = bufferManager.TakeBuffer(bytes.Length + messageOffset);
                Array.Copy(bytes, 0, buffer, messageOffset, bytes.Length);
                return new ArraySegment<byte>(buffer, messageOffset, bytes.Length);
            }

            public override void WriteMessage(Message message, Stream stream)
            {
                var xml = new MemoryStream();
                // The whole envelope goes out as text in one root part with no attachments,
                // whereas WCF's MTOM encoder can move large binary content into separate MIME
                // parts.
                _text.WriteMessage(message, xml);
                var head = Encoding.ASCII.GetBytes($"--{Boundary}\r\nContent-ID: {Start}\r\nContent-Transfer-Encoding: 8bit\r\nContent-Type: application/xop+xml;charset=utf-8;type=\"text/xml\"\r\n\r\n");
                var tail = Encoding.ASCII.GetBytes($"\r\n--{Boundary}--\r\n");
                stream.Write(head, 0, head.Length);
                xml.WriteTo(stream);
                stream.Write(tail, 0, tail.Length);
            }
        }
    }
}
