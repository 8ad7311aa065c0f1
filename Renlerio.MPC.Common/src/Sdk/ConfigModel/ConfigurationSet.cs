/*
 * Holds an ordered list of configurations, each stored either as raw XML text
 * (ConfigurationSetItemXml) or as a parsed object (ConfigurationSetItemObj). The string
 * constructor fills the list from an "mpcconfiguration" XML document, and both AddConfiguration
 * overloads refuse duplicate ids. Index-based members use insertion order, while enumeration sorts
 * by Id. ToXml hands the whole set to an XmlV1 set writer.
 */
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;
using Renlerio.MPC.Common.Sdk.ConfigModel.IO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Renlerio.MPC.Common.Sdk.ConfigModel
{
	public sealed class ConfigurationSet
		: IConfigurationSet, IEnumerable<ConfigurationSetItem>, IEnumerable
	{
		public ConfigurationSet()
		{
			Spec = ConfigurationSpec.XmlV1;
			// Revision stays -1 unless parsing finds an "mpcconfiguration" root, which sets it
			// from the revision attribute or 0 when that is absent.
			Revision = -1;
		}
		public ConfigurationSet(string rawConfiguration, bool autoConvert=false)
			: this()
		{
			initFromString(rawConfiguration, autoConvert);
		}

		public ConfigurationSpec Spec { get; set; }

		public int Count => _configurations.Count;

		public int Revision { get; set; }
		/// <summary>
		/// Indexes by insertion order, the same order used by IndexOf and RemoveConfiguration.
		/// Configurations and enumeration sort by Id instead.
		/// </summary>
		public ConfigurationSetItem this[int index]  => _configurations[index];

		/// <summary>
		/// Compares the string form of each item's Id, so "5" matches an item whose Id is 5.
		/// </summary>
		public int IndexOf(string id)=> _configurations.FirstIndexOf(x => x.Id.ToString() == id);

		/// <summary>
		/// Matches only object items that hold this exact instance by reference. XML-text items
		/// never match.
		/// </summary>
		public int IndexOf(IConfiguration configuration) => _configurations.FirstIndexOf(x => x is ConfigurationSetItemObj o && o.ConfigObj == configuration);

		public IEnumerable<ConfigurationSetItem> Configurations
		{ get { foreach (var kp in _configurations.OrderBy(x => x.Id)) { yield return kp; } } }

		public static readonly IConfigurationSet Unknown = new UnknownConfigurationSet();

		public IEnumerator<ConfigurationSetItem> GetEnumerator() { return Configurations.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		/// <summary>
		/// Stores the text as is. It reads only the configuration header, to get the Id for the
		/// duplicate check.
		/// </summary>
		public ConfigurationSet AddConfiguration(string configuration, AddOp flags= AddOp.None)
		{
			Configuration config;

			if (string.IsNullOrWhiteSpace(configuration))
				throw new ArgumentNullException("configuration");

			// Full validation runs only when AddOp.Validate is set. Without it, malformed text is
			// accepted.
			if (flags.HasFlag(AddOp.Validate) && !ConfigurationReaderFactory.IsValid(configuration, out List<string> parseIssues))
			{
				throw new ArgumentException("Configuration failed validation and will not be added to the set.");
			}

			try
			{
				config = ConfigurationReaderFactory.Read(configuration, false, ReadConfigurationFlags.ReadConfigHeaderInfoOnly);
			}
			catch
			{
				config = null;
			}
			// If the header cannot be read, config is null, the duplicate-ID check is skipped, and
			// the raw text is still added.
			if (config != null &&
				_configurations.Any(x => x.Id == config.Id))
			{
				throw new Exception("Unable to add a configuration with a duplicate ID.");
			}

			var item = new ConfigurationSetItemXml(this, configuration);
			_configurations.Add(item);
			return this;
		}

		public ConfigurationSet AddConfiguration(Configuration configuration, AddOp flags=AddOp.None)
		{
			if (configuration == null)
				throw new ArgumentNullException("configuration");

			if (_configurations.Any(x => x.ConfigObj == configuration))
			{
				throw new ArgumentException("This configuration already exists in the ConfigurationSet.");
			}

			if (_configurations.Any(x => x.Id == configuration.Id))
			{
				throw new ArgumentException("Unable to add a configuration with a duplicate ID.");
			}

			// A configuration owned by another set moves only with AddOp.Reparent. It is then
			// removed from its old owner before Owner is reassigned, and any other case throws.
			if (configuration.Owner != null)
			{
				var reparent = flags.HasFlag(AddOp.Reparent);

				if (reparent)
				{
					var i = configuration.Owner.IndexOf(configuration);
					if (i >= 0 && !configuration.Owner.RemoveConfiguration(i))
					{
						throw new Exception("Unable to remove configuration from its owning ConfigurationSet.");
					}
				}
				else
				{
					throw new Exception("Unable to add a configuration that belongs to another ConfigurationSet.");
				}
			}
			configuration.Owner = this;

			var item = new ConfigurationSetItemObj(this, configuration);
			_configurations.Add(item);
			return this;
		}

		public bool RemoveConfiguration(int index)
		{
			if (index < 0 || index >= _configurations.Count)
				return false;

			_configurations.RemoveAt(index);
			return true;
		}

		public override string ToString()
		{
			return ToXml();
		}

		public string ToXml(WriteConfigurationFlags flags= WriteConfigurationFlags.None)
		{
			using (var w = ConfigurationSetWriterFactory.GetWriter(this, ConfigurationSpec.XmlV1, flags))
			{
				return w.Write();
			}
		}

		readonly List<ConfigurationSetItem> _configurations = new List<ConfigurationSetItem>();
		/// <summary>
		/// Whitespace input or a root other than "mpcconfiguration" leaves the set empty, with no
		/// error.
		/// </summary>
		private void initFromString(string configuration, bool autoConvert)
		{
			if (string.IsNullOrWhiteSpace(configuration))
				return;

			// How we process the content...
			// 1) determine the format of the configuration (ConfigurationSet/Configurations) is XML; wrapped or unwrapped
			// 2) we assume that we will pick off all the config elements in the root level.
			// 3) optionally adapt any configurations that are not XML (v1) to XML (v1)

			using (var r = XmlReader.Create(new StringReader(configuration)))
			{
				// Positions the reader on the root element, which then falls through to the
				// default case and is read into, so the loop walks its children.
				r.MoveToContent();
				if (r.Name != "mpcconfiguration")
					return;

				Revision = r.GetAttributeValue("revision", 0);

				while (!r.EOF)
				{
					if (XmlNodeType.Element == r.NodeType)
					{
						switch (r.Name)
						{
							case "lineitem":
								// With autoConvert, the element is parsed into a Configuration
								// object and goes through the object overload. Otherwise
								// ReadOuterXml captures the element as text and advances the
								// reader past it.
								if (autoConvert)
								{
									var reader = new ConfigurationReaderXmlV1(r);
									AddConfiguration(reader.ReadConfig(ReadConfigurationFlags.None));
								}
								else
								{
									AddConfiguration(r.ReadOuterXml());
								}
								break;

							case "hostheader":
								{
									// Skip passes over the whole hostheader subtree, so nothing
									// inside it is read as a line item.
									r.Skip();
								}
								break;
							default:
								{
									r.Read();	// force read to move beyond this element and onto it's contents.
								}
								break;
						}
					}
					else
					{
						// Non-element nodes such as whitespace, text and end tags are stepped over
						// one at a time until EOF.
						r.Read();
					}
				}
			}
		}
	}
}
