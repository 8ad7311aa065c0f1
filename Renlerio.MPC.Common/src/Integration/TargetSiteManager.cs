namespace Renlerio.MPC.Common.Integration
{
	using Renlerio.Common;
	using Renlerio.Common.Utility;
	using Renlerio.Core.Utility.Xml;
	using System.IO;
	using System.Linq;
	using System.Text.RegularExpressions;

	/// <summary>
	/// Reads and writes target sites as ".targetsite" XML files. The file name, not the XML, is the
	/// source of a site's Name.
	/// </summary>
	public static class TargetSiteManager
	{
		public static TargetSite Load(string fileName, string jwtBearerToken = null)
		{
			// A bare site name is turned into a file name under the default folder. A name already
			// ending in ".targetsite" is used as given, matched without regard to case.
			if (!fileName.EndsWith(TargetSite.DefaultExt, System.StringComparison.InvariantCultureIgnoreCase))
				fileName = Path.Combine(GetDefaultTargetSitePath(), TargetSite.GetTargetSiteFileName(fileName));

			string xml = File.ReadAllText(fileName);

			// The name is taken from the file name without its extension, so renaming or moving
			// the file renames the site.
			return LoadFromXML(Path.GetFileNameWithoutExtension(fileName), xml, jwtBearerToken);
		}

		/// <summary>
		/// V1 XML is recognised by a literal "&lt;targetSite&gt;" element tag and converted;
		/// anything else is read as the current format. The passed name always overwrites any name
		/// stored in the XML.
		/// </summary>
		public static TargetSite LoadFromXML(string name, string xml, string jwtBearerToken = null)
		{
			TargetSite site;

			// There are two formats - V1 and current, and we need to detect V1 and do the
			// fancy thing. Since TargetSite must NEVER forward reference TargetSiteV1 (to
			// prevent an unnecessary dependency from Renlerio.Common.Utility to Renlerio.MPC.Common,
			// we do string detection.
			Regex regex = new Regex("\\<targetSite\\>", RegexOptions.Multiline);

			if (regex.IsMatch(xml))
			{
				// Leave the name off the XML file. Doing it this way guarantees that the
				// values are always correctly updated when moved between folders on the disk
				TargetSiteV1 v1 = Serializer.FromXml<TargetSiteV1>(xml);
				// This must be set before the conversion so that the converted site carries the
				// name.
				v1.Name = name;

				site = v1.ConvToTargetSite();
			}
			else
			{
				// Just use the commmon serializer. No changes here...
				site = Serializer.FromXml<TargetSite>(xml);

				// Ensure that what was passed in is what sticks
				site.Name = name;
			}

			// Set jwtBearerToken if it's not in the file, but is passed as an argument
			if (string.IsNullOrEmpty(site.JwtBearerToken) && !string.IsNullOrEmpty(jwtBearerToken))
			{
				// A token already present in the file wins, and the argument only fills a missing
				// or empty one.
				site.JwtBearerToken = jwtBearerToken;
			}

			return site;
		}

		public static TargetSite LoadFromTemplate(TargetSiteTemplate template)
		{
			// Only these fields are copied from the template, and Name is left unset, so Save will
			// throw until the caller gives the site a name. NotificationRecipients must not be
			// null, or ToArray throws.
			TargetSite site = new TargetSite
			{
				WebConfiguratorRootPath = template.ConfiguratorRootPath,
				DatabaseName = template.DatabaseName,
				DatabasePassword = template.DatabasePassword,
				DatabaseServer = template.DatabaseServer,
				DatabaseUserName = template.DatabaseUserName,
				NotificationRecipients = template.NotificationRecipients.ToArray(),
				PublisherServiceUrl = template.PublisherServiceUrl,
				UsesPublisherService = template.UsePublisherService,
			};

			return site;
		}


		public static void Save(TargetSite site, string folder)
		{
			// The name decides the file name, so a nameless site has nowhere to be written.
			if (string.IsNullOrEmpty(site.Name))
				throw new System.ArgumentException("A name has not been specified for the TargetSite.");

			if (site.AllowSave == false)
				throw new System.InvalidOperationException("TargetSite marked to disallow saving.");

			// Leave the name off the XML file. Doing it this way guarantees that the
			// values are always correctly updated when moved between folders on the disk
			string xml = Serializer.ToXml(site);

			// Make pretty...
			xml = XmlCommon.FormatXml(xml, true);

			// An existing file of the same name is overwritten without warning.
			string fileName = Path.Combine(folder, site.GetFileName());

			File.WriteAllText(fileName, xml);
		}

		public static void Delete(TargetSite site, string folder)
		{
			if (string.IsNullOrEmpty(site.Name))
				throw new System.ArgumentException("A name has not been specified for the TargetSite.");

			string fileName = Path.Combine(folder, site.GetFileName());

			File.Delete(fileName);
		}

		public static string GetDefaultTargetSitePath()
		{
			return NamedPath.RenlerioDocPath;
		}


		public static bool Exists(TargetSite site, string folder = null)
		{
			return Exists(site.GetFileName(), folder);
		}

		/// <summary>
		/// The name is normalised the same way Load does, so both look for the same file. A null
		/// folder means the default target-site folder.
		/// </summary>
		public static bool Exists(string name, string folder = null)
		{
			if (!name.EndsWith(TargetSite.DefaultExt, System.StringComparison.InvariantCultureIgnoreCase))
				name = TargetSite.GetTargetSiteFileName(name);

			string fileName = Path.Combine(folder ?? GetDefaultTargetSitePath(), name);

			// This catches a name whose file-name conversion produced no extension, so the check
			// still targets a ".targetsite" file.
			if (!Path.HasExtension(fileName))
				fileName += TargetSite.DefaultExt;

			return System.IO.File.Exists(fileName);
		}
	}
}
