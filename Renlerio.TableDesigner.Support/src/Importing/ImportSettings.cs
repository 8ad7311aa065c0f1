using System.IO;
using System.Xml.Serialization;

namespace Renlerio.TableDesigner.Support.Importing
{
	/// <summary>
	/// Where a derived list takes its rows from. Each kind of source has its own settings class;
	/// the settings are kept as XML in the list's source text.
	/// </summary>
	public abstract class ImportSettings
	{
		public string Serialize()
		{
			using (var writer = new StringWriter())
			{
				new XmlSerializer(GetType()).Serialize(writer, this);
				return writer.ToString();
			}
		}
	}
}
