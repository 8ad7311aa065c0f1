/*
 * Converts objects to and from XML through XmlSerializer, and to and from JSON through Json.NET's
 * JsonSerializer or DataContractJsonSerializer. Most overloads build a new serializer on each
 * call. Only serializers with an XmlRootAttribute override go through GetSerializer, which keeps
 * them in a shared concurrent cache for the life of the process. The string-returning ToXml
 * overloads cut off the XML declaration. The NewLinesPreserved pair write line breaks as character
 * references and read them back without normalizing, so they survive a round trip. JSON stream
 * helpers default to UTF-16 (Encoding.Unicode), and the string helpers encode with the same
 * encoding they then decode with.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Globalization;
using System.Data;
using System.Linq;
using System.Collections.Concurrent;

namespace Renlerio.Common.Utility
{
    /// <summary>
    /// Helper class for serializing and deserializing between 
    /// .NET objects and XML and .NET objetcs and JSON
    /// </summary>
    [DebuggerStepThrough]
    public static class Serializer
    {
        #region Xml Serialization
        /// <summary>
        /// Creates an object of the given Type from an XML string
        /// </summary>
        /// <param name="type">Type to decode into.</param>
        /// <param name="xml">Xml you want to deserialize.</param>
        /// <remarks>Objects passed should be serializable using 
        /// the XmlSerializer object.</remarks>
        /// <returns>Deserialized object</returns>
        public static object FromXml(Type type, string xml)
        {
            // Builds a new, uncached XmlSerializer on every call; the cached path is only used
            // when a root override is given.
            XmlSerializer ser = new XmlSerializer(type);

            using (StringReader sr = new StringReader(xml))
            {
                object result = ser.Deserialize(sr);

                return result;
            }
        }

        /// <summary>
        /// Shared cache of serializers built with a root override, filled only through
        /// GetSerializer. It is keyed by the type and every XmlRootAttribute property, and entries
        /// are never removed.
        /// </summary>
        private static readonly ConcurrentDictionary<string, XmlSerializer> rootSerializers = new ConcurrentDictionary<string, XmlSerializer>();

        private static XmlSerializer GetSerializer(Type type, XmlRootAttribute root)
        {
            // A null root falls back to a plain serializer that is built fresh and not cached.
            if (root == null) return new XmlSerializer(type);
            // Null properties concatenate as empty text, so a root with ElementName "Items" and no
            // namespace or data type gives "<assembly-qualified name>|Items|||False". Two distinct
            // XmlRootAttribute objects with equal properties therefore share one serializer.
            string key = type.AssemblyQualifiedName + "|" + root.ElementName + "|" + root.Namespace + "|" + root.DataType + "|" + root.IsNullable;
            // Under concurrent calls the factory may run more than once, but every caller gets the
            // single instance that was stored.
            return rootSerializers.GetOrAdd(key, k => new XmlSerializer(type, root));
        }

        /// <summary>
        /// Same as FromXml(Type, string), except the root element name and namespace come from
        /// root, so the XML may use a root element other than the one the type declares.
        /// </summary>
        public static object FromXml(Type type, XmlRootAttribute root, string xml)
        {
            XmlSerializer ser = GetSerializer(type, root);

            using (StringReader sr = new StringReader(xml))
            {
                object result = ser.Deserialize(sr);

                return result;
            }
        }

        /// <summary>
        /// Extension form; XmlSerializer reports malformed or mismatched XML by throwing
        /// InvalidOperationException, and the cast throws if the result is not a T.
        /// </summary>
        public static T FromXml<T>(this string xml)
        {
            XmlSerializer ser = new XmlSerializer(typeof (T));

            using (StringReader sr = new StringReader(xml))
            {
                T result = (T) ser.Deserialize(sr);

                return result;
            }
        }

        /// <summary>
        /// Meant to read the output of ToXmlNewLinesPreserved. A bare XmlTextReader does not
        /// normalize line endings, so carriage returns written as character references come back as
        /// they were.
        /// </summary>
        public static T FromXmlNewLinesPreserved<T>(string xml)
        {
            XmlSerializer ser = new XmlSerializer(typeof(T));
            using (StringReader sr = new StringReader(xml))
            using (XmlTextReader reader = new XmlTextReader(sr))
            {
                // With no resolver, DTD and external entity references in the input are not
                // fetched.
                reader.XmlResolver = null;
                T result = (T)ser.Deserialize(reader);
                return result;
            }
        }

        /// <summary>
        /// Reads from the stream's current position and leaves the stream open; the caller owns it
        /// and must dispose it.
        /// </summary>
        public static T FromXml<T>(Stream stream)
        {
            XmlSerializer ser = new XmlSerializer(typeof (T));           
            return (T)ser.Deserialize(stream);
        }

        /// <summary>
        /// Generic form of the root-override reader; the serializer comes from the shared cache.
        /// </summary>
        public static T FromXml<T>(XmlRootAttribute root, string xml)
        {
            XmlSerializer ser = GetSerializer(typeof(T), root);

            using (StringReader sr = new StringReader(xml))
            {
                T result = (T)ser.Deserialize(sr);

                return result;
            }
        }
        
        /// <summary>
        /// A null root uses the plain serializer, so the element name comes from the type as usual.
        /// The serializer is chosen from obj.GetType(), the runtime type, so a null obj throws
        /// before anything is written.
        /// </summary>
        public static string ToXml(object obj, XmlRootAttribute root)
        {
            using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
            {
               XmlSerializer ser = (root != null) ? GetSerializer(obj.GetType(), root) : new XmlSerializer(obj.GetType()); ;
               ser.Serialize(sw, obj);
               // StringWriter reports UTF-16, so the declaration written here names that encoding;
               // the line below cuts it off.
               var xml = sw.ToString();
               return xml.Substring(xml.IndexOf("?>", 0) + 2).TrimStart(); // past the declaration and its line break, "\r\n" or "\n"
            }
        }

        /// <summary>
        /// Suppresses the xsi and xsd namespace declarations that XmlSerializer otherwise puts on
        /// the root element.
        /// </summary>
        public static string ToXml(object obj)
        {
            return ToXml(obj, false);
        }

        public static string ToXml(object obj, bool includeDefaultNamespaces)
        {
            using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
            {
                XmlSerializer ser = new XmlSerializer(obj.GetType());

                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();

                // Mapping an empty prefix to an empty namespace replaces the default xmlns:xsi and
                // xmlns:xsd attributes. For example, <Item xmlns:xsi="..." xmlns:xsd="..."> comes
                // out as <Item>.
                if (!includeDefaultNamespaces)
                {
                    ns.Add(string.Empty, string.Empty);
                }

                ser.Serialize(sw, obj, ns);

                var xml = sw.ToString();

                return xml.Substring(xml.IndexOf("?>", 0) + 2).TrimStart(); // past the declaration and its line break, "\r\n" or "\n"
            }
        }

        /// <summary>
        /// Unlike ToXml(object), this keeps the namespace declarations by default. Carriage returns
        /// and line feeds are written as character references, so a reader that normalizes line
        /// endings cannot change them; FromXmlNewLinesPreserved reads them back.
        /// </summary>
        public static string ToXmlNewLinesPreserved(object obj, bool includeDefaultNamespaces = true, XmlRootAttribute root = null)
        {
            XmlWriterSettings xmlWriterSetting = new XmlWriterSettings();
            xmlWriterSetting.NewLineHandling = NewLineHandling.Entitize;

            XmlSerializer ser = (root != null) ? GetSerializer(obj.GetType(), root) : new XmlSerializer(obj.GetType());
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            if (!includeDefaultNamespaces)
            {
                ns.Add(string.Empty, string.Empty);
            }
            using (StringWriter sw = new StringWriter(CultureInfo.InvariantCulture))
            using (XmlWriter xmlTextWriter = XmlWriter.Create(sw, xmlWriterSetting))
            {
                ser.Serialize(xmlTextWriter, obj, ns);
                var xml = sw.ToString();
                // No TrimStart here, because an XmlWriter without indentation writes the root
                // element straight after the declaration.
                return xml.Substring(xml.IndexOf("?>", 0) + 2);
            }
        }

        /// <summary>
        /// Writes the whole document, declaration included, into the caller's stream without
        /// stripping anything, and leaves the stream open.
        /// </summary>
        public static void ToXml(object obj, Stream stream, bool includeDefaultNamespaces)
        {
            XmlSerializer ser = new XmlSerializer(obj.GetType());

            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();

            if (!includeDefaultNamespaces)
            {
                ns.Add(string.Empty, string.Empty);
            }

            ser.Serialize(stream, obj, ns);
        }



    #endregion

        #region JsonSerialization

        /// <summary>
        /// Deserializes JSON from a stream into a typed object
        /// </summary>
        /// <returns>T</returns>
        public static T FromJsonStream<T>(this Stream stream, Encoding encoding=null)
        {
            // Disposing the StreamReader below also closes the caller's stream, so the stream
            // cannot be read again after this returns.
            if (stream == null) 
                throw new ArgumentNullException("stream", "Stream must be non-NULL for JSON serialization."); 

            T result;
            JsonSerializer serializer = new JsonSerializer();

            // Read stream as text
            using (var sr = new StreamReader(stream, encoding ?? Encoding.Unicode))
            {
                // With no encoding given, the bytes are read as UTF-16. A byte order mark at the
                // start of the stream overrides whichever encoding is passed.
                result = (T)serializer.Deserialize(sr, typeof(T));
            }

            return result;
        }

        /// <summary>
        /// Deserializes a JSON string from a stream into an object
        /// </summary>
        /// <param name="type"></param>
        /// <param name="stream"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public static object FromJsonStream(this Stream stream, Type type, Encoding encoding=null)
        {
            // Same read path as the generic form, for a type known only at run time; the result is
            // whatever object JsonSerializer builds for that type.
            if (stream == null)
                throw new ArgumentNullException("stream", "Stream must be non-NULL for JSON serialization.");
            if (null == type)
                throw new ArgumentNullException("type", "Type must be non-NULL for JSON serialization.");

            object result;
            JsonSerializer serializer = new JsonSerializer();

            // Read stream as text
            using (var sr = new StreamReader(stream, encoding ?? Encoding.Unicode))
            {
                result = serializer.Deserialize(sr, type);
            }

            return result;
        }


        /// <summary>
        /// Returns a .NET object from a serialized JSON file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static T FromJsonFile<T>(this string fileName)
        {
            // Opens the file read-only and lets other readers share it while it is open.
            if (string.IsNullOrWhiteSpace(fileName))
                throw new ArgumentException("FileName cannot be NULL or EMPTY for JSON serialization.", "fileName");

            T result;

            using (FileStream fstream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // Files are read as UTF-8 unless they begin with a byte order mark for another
                // encoding.
                result = FromJsonStream<T>(fstream, Encoding.UTF8);
            }

            return result;
        }

        /// <summary>
        /// Deserializes JSON from a string into a typed object
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static T FromJsonString<T>(this string json, Encoding encoding = null)
        {
            // don't deserialize empty content
            if (json == null)
                return default(T);

            T result;

            // The text is encoded and then decoded with the same encoding, so the UTF-16 default
            // round-trips any string. A null string returns default(T) without parsing.
            using (var ms = new MemoryStream((encoding ?? Encoding.Unicode).GetBytes(json)))
            {
                result = ms.FromJsonStream<T>(encoding);
            }

            return result;
        }

        public static object FromJsonString(this string json, Type type, Encoding encoding = null)
        {
            // don't deserialize empty content
            if (json == null)
                return null;

            object result;

            // Same encode-then-read round trip as the generic form, with null returned for null
            // text.
            using (var ms = new MemoryStream((encoding ?? Encoding.Unicode).GetBytes(json)))
            {
                result = ms.FromJsonStream(type, encoding);
            }

            return result;
        }
        

        /// <summary>
        /// Writes JSON formatted data to a string
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ToJson<T>(this T data)
        {
            // Null data throws rather than producing the JSON text null.
            if (data == null)
                throw new ArgumentNullException("data", "Data must be non-NULL for JSON serialization.");

            using (var writer = new StringWriter()) 
            {             
                // Default JsonSerializer settings apply, so the output is unindented.
                JsonSerializer serializer = new JsonSerializer();
                serializer.Serialize(writer, data, typeof(T));
                
                return writer.ToString();
            }
        }

        /// <summary>
        /// Writes JSON using DataContractJsonSerializer - limited but useful for
        /// serializing third party and .NET objects that don't have default
        /// constructors
        /// </summary>
        /// <param name="data">Data to serialize</param>
        /// <returns>string</returns>
        public static string ToJsonWithDataContract(this object data)
        {
            if (data == null)
                throw new ArgumentNullException("data", "Data must be non-NULL for JSON serialization.");

            string json;
            using (MemoryStream ms = new MemoryStream())
            {
                // DataContractJsonSerializer writes UTF-8, which the StreamReader below reads back
                // by default.
                var ser = new System.Runtime.Serialization.Json.DataContractJsonSerializer(data.GetType());
                ser.WriteObject(ms, data); 
                // Rewinds so the reader starts at the first written byte instead of at the end of
                // the stream.
                ms.Position = 0;
                TextReader reader = new StreamReader(ms);
                json = reader.ReadToEnd(); 
            }

            return json;
        }

        /// <summary>
        /// Reads JSON using DataContractJsonSerializer - useful for de-serializing
        /// .NET and third party object models
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <returns></returns>
        public static T FromJsonStringWithDataContract<T>(this string json)
        {
            T result;
            // The text is turned into UTF-16 bytes before the data contract reader sees it; a null
            // json throws from GetBytes.
            using (var ms = new System.IO.MemoryStream(Encoding.Unicode.GetBytes(json)))
            {
                var ser = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(T));
                result = (T)ser.ReadObject(ms);
            }
            return result;
        }

        public static object FromJsonStringWithDataContract(this string json, Type type)
        {
            object obj;
            using (var ms = new System.IO.MemoryStream(Encoding.Unicode.GetBytes(json)))
            {
                // Run-time-type form of the same data contract read.
                var ser = new System.Runtime.Serialization.Json.DataContractJsonSerializer(type);
                obj = ser.ReadObject(ms);
            }
            return obj;
        }


        /// <summary>
        /// Writes JSON formatted data to a stream
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static void WriteJson<T>(this Stream stream, T data, Encoding encoding = null)
        {
            // Disposing the StreamWriter also closes the caller's stream. Output defaults to
            // UTF-16, matching the FromJsonStream default.
            using (StreamWriter writer = new StreamWriter(stream, encoding ?? Encoding.Unicode))
            {
                // Use Reflection since T might be Object and not actual data type
                JsonSerializer serializer = new JsonSerializer();
                // With no type argument, the runtime type of data decides which members are
                // written.
                serializer.Serialize(writer, data);
                writer.Flush();
            }
        }

        /// <summary>
        /// Writes JSON formatted data to a text writer such as
        /// StringWriter or StreamWriter
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="writer"></param>
        /// <param name="data"></param>
        public static void WriteJson<T>(this TextWriter writer, T data)
        {
            using (JsonTextWriter jsonWriter = new JsonTextWriter(writer))
            {
                // Keeps the caller's writer open when jsonWriter is disposed at the end of the
                // using block.
                jsonWriter.CloseOutput = false;
                JsonSerializer serializer = new JsonSerializer();
                serializer.Serialize(jsonWriter, data);
                // Pushes the buffered JSON into the caller's writer; if that writer buffers, the
                // caller still has to flush it.
                jsonWriter.Flush();
            }
        }
        #endregion
    }
}
