using System.IO;
using System.Xml.Serialization;
using Renlerio.TableDesigner.Support.Importing;

namespace Renlerio.TableDesigner.Support.Model
{
    /// <summary>
    /// Import settings of a list derived from a lookup table: the lookup it reads. Stored as XML in
    /// the derived list's source text.
    /// </summary>
    public class LookupSettings : ImportSettings
    {
        public string LookupName { get; set; }

        public static LookupSettings Deserialize(string xml)
        {
            using (var reader = new StringReader(xml))
                return (LookupSettings)new XmlSerializer(typeof(LookupSettings)).Deserialize(reader);
        }
    }
}
