/*
 * An attribute giving a property a display name, an optional description, and read-only and hidden
 * flags that are false unless set.
 */
namespace Renlerio.Common.Configuration.Settings
{
	public sealed class SettingsEditorInfoAttribute : MetadataAttributeBase
	{
        public SettingsEditorInfoAttribute(string friendlyName, string description = null)
        {
            FriendlyName = friendlyName;
            Description = description;
        }

        public string FriendlyName { get; }

        public string Description { get; }

		public bool IsReadOnly
		{
			get;
			set;
		}

		public bool IsHidden
		{
			get;
			set;
		}
	}
}
