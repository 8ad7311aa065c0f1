using System;

namespace Renlerio.Common.Configuration.Settings
{
	/// <summary>
	/// Metadata for a section of an XML settings file (i.e. Essentials.config). Used in the DC
	/// </summary>
	public sealed class SettingsSectionAttribute : MetadataAttributeBase
	{
		/// <summary>
		/// Links a settings property to the section type it edits and to the element name that
		/// section uses.
		/// </summary>
		public SettingsSectionAttribute(Type sectionType, string elementName)
		{
			SectionType = sectionType;
            ElementName = elementName;
		}

        public Type SectionType { get; }

        public string ElementName { get; }

	}
}
