/*
 * Maps Olson time zone names to TimeZoneInfo by way of Windows zone ids read from an XML resource
 * embedded in the assembly. The map is built once, on the first lookup, under a lock with a second
 * null check, and is then shared by every caller. A name missing from the map, or a Windows id the
 * machine does not have, yields UTC.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Renlerio.Common.Utility;
using Renlerio.Salesforce.Core.Sdk.Properties;
using Renlerio.Core.Utility.Collections;
using Renlerio.Core.Utility.Xml;

namespace Renlerio.Salesforce.Core.Sdk.TimeZone
{
	public static class TimeZoneMap
	{
		static readonly object _tzMapLock = new object();
		static CaseInsensitiveDictionary<string> _timeZoneMap = null;

		public static TimeZoneInfo GeTimeZoneInfoFromOlsonName(string olsonName)
		{
			var tzMap = getTimeZoneMap();
			string nativeName;
			TimeZoneInfo tzInfo = TimeZoneInfo.Utc;
			if (tzMap.TryGetValue(olsonName, out nativeName))
			{
				// FindSystemTimeZoneById throws for ids absent or corrupt on this machine; both
				// exceptions are swallowed so the UTC default is returned.
				try
				{
					tzInfo = TimeZoneInfo.FindSystemTimeZoneById(nativeName);
				}
				catch (TimeZoneNotFoundException) { }
				catch (InvalidTimeZoneException) { }
			}
			return tzInfo;
		}

		private static CaseInsensitiveDictionary<string> getTimeZoneMap()
		{
			if (_timeZoneMap == null)
			{
				lock (_tzMapLock)
				{
					if (_timeZoneMap == null)
					{
						_timeZoneMap = loadTimeZoneMap();
					}
				}
			}
			return _timeZoneMap;
		}

		private static CaseInsensitiveDictionary<string> loadTimeZoneMap()
		{
			var tzMap = new CaseInsensitiveDictionary<string>(500);
			using (var mapStream = getTzMapResourceStream())
			{
				var tzRoot = XElement.Load(mapStream);
				var wzEl = tzRoot.Descendants("windowsZones");
				// SelectMany over Descendants takes every element nested under each mapTimezones
				// element, each read for its type and other attributes.
				var mapTimezones = wzEl.Descendants("mapTimezones").SelectMany(e => { return e.Descendants(); });

				foreach (var map in mapTimezones)
				{
					// One type attribute can list several Olson names split by spaces, for example
					// "America/New_York America/Detroit" with other "Eastern Standard Time",
					// giving two map entries with the same Windows id.
					var olsonTypes = map.GetAttrValue("type").Split(' ');
					var wzName = map.GetAttrValue("other");
					foreach (var o in olsonTypes)
					{
						// Blank names and blank Windows ids are skipped, and the first mapping
						// seen for a name wins because later duplicates fail the ContainsKey test.
						if (!String.IsNullOrWhiteSpace(o) && !String.IsNullOrWhiteSpace(wzName) && !tzMap.ContainsKey(o))
						{
							tzMap.Add(o, wzName);
						}
					}
				}
			}
			return tzMap;
		}

		private static Stream getTzMapResourceStream()
		{
			const string resourcePath = "Renlerio.Salesforce.Core.Sdk.Resources.windowsTimeZones.xml";
			Type type = typeof(TimeZoneMap);
			return type.Assembly.GetManifestResourceStream(resourcePath);
		}
	}
}
