/*
 * Represents the XML root element configurableEntities, which holds a list of entity elements, and
 * handles moving it between XML and files or streams. LoadFromFile opens the file and passes it to
 * LoadFromStream. Both loaders log any read or parse failure and return null instead of throwing.
 * SaveToFile serializes the context to indented XML without a declaration or namespace attributes,
 * and returns whether the file was written. CopyDefaultEntities seeds a new file from a template
 * held in resources.
 */
namespace Renlerio.MPC.Common.Integration.ConfigurableEntities
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;
    using Renlerio.Common.Utility;
    using Renlerio.MPC.Common.Properties;

    [XmlRoot("configurableEntities")]
    public class ConfigurableEntityContext
    {
        [XmlElement("entity")]
        public List<ConfigurableEntity> Entities { get; set; }

        /// <summary>
        /// Refuses to overwrite, throwing if the path already exists. The template is written as
        /// UTF-8 without a byte order mark.
        /// </summary>
        public static void CopyDefaultEntities(string filepath)
        {
            if (File.Exists(filepath)) throw new InvalidOperationException("Unable to copy, file already exists: '" + filepath + "'");

            File.WriteAllText(filepath, Resources.ConfigurableEntities_Template, new UTF8Encoding(false, false));
        }

        /// <summary>
        /// A blank name or a missing file throws. Failures while opening or parsing are logged and
        /// give null, so callers must check the result for null.
        /// </summary>
        public static ConfigurableEntityContext LoadFromFile(string filename)
        {
            if (string.IsNullOrWhiteSpace(filename)) throw new ArgumentNullException(nameof(filename));
            if (! File.Exists(filename)) throw new FileNotFoundException(filename);

            ConfigurableEntityContext context = null;
            try
            {
                using (var fs = File.OpenRead(filename))
                {
                    context = ConfigurableEntityContext.LoadFromStream(fs);
                }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, $"Unable to load configurable entity metadata from file: '{filename}'");
            }

            return context;
        }

        public static ConfigurableEntityContext LoadFromStream(Stream stream)
        {
            // The serializer is also told about the entity and detail types, which are the
            // concrete classes behind the List and DetailEntity members.
            var serializer = new XmlSerializer(typeof(ConfigurableEntityContext), new Type[] { typeof(ConfigurableEntity), typeof(ConfigurableDetailEntity) });
            ConfigurableEntityContext context = null;
            var s = new XmlReaderSettings();
            var ns = new XmlSerializerNamespaces();
            ns.Add("", "");

            try
            {
                using (var reader = XmlReader.Create(stream, s))
                {
                    context = (ConfigurableEntityContext)serializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, $"Unable to load configurable entity metadata from stream.");
            }

            return context;
        }

        /// <summary>
        /// Throws for a blank name, or for an existing file when overwriteExisting is false. Any
        /// other failure is logged and the method returns false.
        /// </summary>
        public bool SaveToFile(string filename, bool overwriteExisting = false)
        {
            if (string.IsNullOrWhiteSpace(filename)) throw new ArgumentNullException(nameof(filename));
            if (File.Exists(filename) && ! overwriteExisting) throw new InvalidOperationException("Unable to save configurable entity metadata. File exists and overwrite spec is false.");

            var serializer = new XmlSerializer(typeof(ConfigurableEntityContext), new Type[] { typeof(ConfigurableEntity), typeof(ConfigurableDetailEntity) });
            var xmlWriterSettings = new XmlWriterSettings { Encoding = new UTF8Encoding(false, false), Indent = true, OmitXmlDeclaration = true };
            var ns = new XmlSerializerNamespaces();
            // Mapping an empty prefix to an empty namespace stops the serializer from adding its
            // default xsi and xsd namespace declarations to the root element.
            ns.Add("", "");

            try
            {
                var sb = new StringBuilder();
                // The XML is built in memory first, so an existing file is only replaced after
                // serialization has fully succeeded.
                using (var sw = new StringWriter(sb))
                {
                    using (var writer = XmlWriter.Create(sw, xmlWriterSettings))
                    {
                        serializer.Serialize(writer, this, ns);
                    }
                }

                // This overload of File.WriteAllText, with no encoding given, writes UTF-8 without
                // a byte order mark.
                File.WriteAllText(filename, sb.ToString());
                return true;
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, $"Unable to load configurable entity metadata from file: '{filename}'");
            }

            return false;
        }
    }
}
