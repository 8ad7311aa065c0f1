/*
 * Implements SavedConfigValue, which reads the value stored for an option in the engine's saved
 * configuration XML. The arguments are a record id, a property id and an optional default, and
 * empty ids, missing XML, a missing node or any failure all return that default.
 */
using System;

using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common.CustomFunctions
{
	public sealed class SavedConfigValue : CustomFunctionBase
	{
		public override int MinArgs
		{
			get { return 2; }
		}
		public override int MaxArgs
		{
			get { return 3; }
		}

		public override string Name
		{
			get { return ("SavedConfigValue"); }
		}

		public override object Evaluate(object[] args)
		{
			string record_id = args[0].ToString();
			string property_id = args[1].ToString();
			// The default is the empty string when there is no third argument.
			string default_value = ((args.Length == 3) ? args[2].ToString() : String.Empty);
			
			if ((String.IsNullOrEmpty(record_id)) || (String.IsNullOrEmpty(property_id)))
				return (default_value);

			string xml = Fps.Engine.SavedConfigurationXml;
			if (String.IsNullOrEmpty(xml))
				return (default_value);

			string value;
			try
			{
				var nav = XmlCommon.GetNavigator(xml);
				// Quantity and Price map to fixed child elements of the option; any other property
				// id selects a property element by its id attribute.
				if (property_id.AreEqual("Quantity") == true)
				{
					value = XmlCommon.GetNodeValue(nav, "//lineitem/category/option[@rid='" + record_id + "']/quantity", default_value);
				}
				else if (property_id.AreEqual("Price") == true)
				{
					value = XmlCommon.GetNodeValue(nav, "//lineitem/category/option[@rid='" + record_id + "']/unitprice", default_value);
				}
				else
				{
					value = XmlCommon.GetNodeValue(nav, "//lineitem/category/option[@rid='" + record_id + "']/property[@id='" + property_id + "']", default_value);
				}
			}
			catch (Exception ex)
			{
				// A failure is logged with both ids, and the default is returned instead.
				Log.WriteException(
					ex, "Unable to resolve the saved value for the specified property.\r\n\r\nRecord ID: " + record_id + "\r\nProperty:  " + property_id);
				value = default_value;
			}
			return (value);
		}
	}
}
