/*
 * An attribute listing fixed string choices for a property. AllowBlank defaults to false and
 * Editable to true.
 */
namespace Renlerio.Common.Configuration.Settings
{
	public sealed class SimpleFixedListAttribute : MetadataAttributeBase
	{
		public SimpleFixedListAttribute(params string[] items)
		{
			Items = items;
		}

		public string[] Items { get; }

		public bool AllowBlank
		{
			get;
			set;
		}

		public bool Editable
		{
			get;
			set;
		} = true;

	}
}
