/*
 * Turns a configuration section's XML into an instance of the subclass's DeserializedType, and
 * passes Root to the serializer when a subclass overrides it. Any failure is logged. With the
 * default CreateOnError of true, a parameterless-constructed instance is returned; otherwise the
 * exception is rethrown unchanged.
 */
using System;
using System.Configuration;
using System.Xml;
using System.Xml.Serialization;
using Renlerio.Common.Utility;

namespace Renlerio.Common.Configuration
{
	public abstract class ConfigSectionHandlerBase : IConfigurationSectionHandler
	{
		protected abstract Type DeserializedType { get; }

		protected virtual bool CreateOnError
		{
			get { return true; }
		}

		protected virtual XmlRootAttribute Root
		{
			get { return null; }
		}

		object IConfigurationSectionHandler.Create(object parent, object configContext, XmlNode section)
		{
			try
			{
				var root = Root;
				return root == null
					? Serializer.FromXml(DeserializedType, section.OuterXml)
					: Serializer.FromXml(DeserializedType, root, section.OuterXml);
			}
			catch (Exception e)
			{
				Log.WriteException(e);

				if (CreateOnError)
				{
					return Activator.CreateInstance(DeserializedType);
				}

				throw;
			}
		}
	}
}
