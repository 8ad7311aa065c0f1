/*
 * An attribute carrying a list of items, which ConvToEnum converts lazily to a requested type.
 */
using System;
using System.Collections.Generic;

namespace Renlerio.Common.Configuration.Settings
{
	public sealed class EnumListAttribute : MetadataAttributeBase
	{
		public EnumListAttribute(params object[] items)
		{
			Items = items;
		}

		public object[] Items { get; }

		public EnumListBehavior Behavior { get; set; }

		/// <summary>
		/// Items that Convert.ChangeType can't turn into targetType are skipped silently.
		/// </summary>
		public IEnumerable<object> ConvToEnum(Type targetType)
		{
			foreach (object item in Items)
			{
				object value;
				try
				{
					value = Convert.ChangeType(item, targetType);
				}
				catch (Exception)
				{
					continue;
				}

				yield return value;
			}
		}

	}
}
