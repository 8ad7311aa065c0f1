/*
 * An abstract base for the settings metadata attributes, which can only be applied to properties.
 */
using System;

namespace Renlerio.Common.Configuration.Settings
{
	[AttributeUsage(AttributeTargets.Property)]
	public abstract class MetadataAttributeBase : Attribute
	{
		protected MetadataAttributeBase()
		{
			
		}
	}
}
