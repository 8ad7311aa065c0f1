using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Renlerio.MPC.Common.Integration.MSCrm
{
	/// <summary>
	/// Reads a FetchXML query (an option query's source) without running it.
	/// </summary>
	public static class FetchXmlHelper
	{
		/// <summary>
		/// The columns a FetchXML query returns, in query order: each attribute of the main entity by
		/// its alias or name, and each attribute of a link-entity as "linkAlias.attribute" (the
		/// link's name when it has no alias), as CRM names them in results. With includeEntityId,
		/// the main entity's "entityid" column comes first when the query does not list it, since
		/// CRM returns it with every record.
		/// </summary>
		public static IEnumerable<string> EnumResultColumnNames(string fetchXml, bool includeEntityId)
		{
			var entity = XDocument.Parse(fetchXml).Root?.Element("entity");
			if (entity == null) return Enumerable.Empty<string>();

			var names = entity.Elements("attribute").Select(columnName).ToList();
			foreach (var link in entity.Descendants("link-entity"))
			{
				var prefix = (string)link.Attribute("alias") ?? (string)link.Attribute("name");
				names.AddRange(link.Elements("attribute").Select(a => prefix + "." + columnName(a)));
			}

			var entityId = (string)entity.Attribute("name") + "id";
			if (includeEntityId && !names.Contains(entityId)) names.Insert(0, entityId);
			return names;
		}

		private static string columnName(XElement attribute) => (string)attribute.Attribute("alias") ?? (string)attribute.Attribute("name");
	}
}
