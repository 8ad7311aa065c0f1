/*
 * Maps Unicode time zone ids to this machine's Windows TimeZoneInfo objects and back, using a
 * windowsZones XML file of mapZone elements. The constructor loads the file, fills both
 * dictionaries and collects the problems it finds into one warning, which is logged at the end.
 * After that, the lookups only read the dictionaries. The reverse map holds only entries whose
 * territory attribute is "001".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Renlerio.Common.Utility;

namespace Renlerio.MPC.Common.Utility
{
  public class TimeZoneMapper
  {
    /// <summary>
    /// Keyed by single Unicode ids; the first Windows zone seen for an id is kept.
    /// </summary>
    private readonly Dictionary<string, TimeZoneInfo> _unicodeTimeZoneIdToTimeZoneInfo = new Dictionary<string, TimeZoneInfo>();
    private readonly Dictionary<TimeZoneInfo, string> _timeZoneInfoToUnicodeTimeZoneId = new Dictionary<TimeZoneInfo, string>();
    private readonly StringBuilder _initializationWarnings = new StringBuilder();
    public TimeZoneMapper(string windowsTimeZonesXmlFilePath)
    {
      XElement windowsZonesXml;
      try
      {
        // Only a missing file becomes an ArgumentException; any other load or XML parsing error
        // propagates unchanged.
        windowsZonesXml = XElement.Load(windowsTimeZonesXmlFilePath);
      }
      catch (System.IO.FileNotFoundException)
      {
        var warning = "Could not find \"" + windowsTimeZonesXmlFilePath + "\".  If the file is missing, you can get a copy from \"http://unicode.org/repos/cldr/trunk/common/supplemental/windowsZones.xml\". Rename the file to \"WindowsTimeZones.xml\" and put it in the correct directory.";
        throw new ArgumentException(warning);
      }

      loadDictionaries(windowsZonesXml);

      if (_initializationWarnings.Length > 0)
      {
        _initializationWarnings.Insert(0, "WindowsTimeZone.xml contains one or more elements that cannot be resolved or are in error:\r\n\r\n");
        Log.WriteWarningIf(3, () => _initializationWarnings.ToString(), "Error Initializing TimeZoneMapper");
      }
    }

    public TimeZoneInfo GetTimeZoneInfo(string unicodeTimeZoneId)
    {
      // Returns null for an unknown id, while a null id throws from the dictionary.
      _unicodeTimeZoneIdToTimeZoneInfo.TryGetValue(unicodeTimeZoneId, out TimeZoneInfo result);
      return result;
    }

    public string GetWindowsTimeZoneId(string unicodeTimeZoneId)
    {
      TimeZoneInfo timeZoneInfo = GetTimeZoneInfo(unicodeTimeZoneId);
      return timeZoneInfo.Id;
    }

    public string GetUnicodeTimeZoneId(TimeZoneInfo timeZoneInfo)
    {
      _timeZoneInfoToUnicodeTimeZoneId.TryGetValue(timeZoneInfo, out string result);
      return result;
    }

    public string GetUnicodeTimeZoneId(string windowsTimeZoneId)
    {
      // FindSystemTimeZoneById throws for a Windows id that is unknown on this machine, and that
      // exception is not caught here.
      var timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(windowsTimeZoneId);
      return GetUnicodeTimeZoneId(timeZoneInfo);
    }

    private void loadDictionaries(XElement windowsZonesXml)
    {
      // The path starts from the loaded root element, so the root must directly contain
      // windowsZones.
      var mapZoneElements = windowsZonesXml.Elements("windowsZones").Elements("mapTimezones").Elements("mapZone");

      foreach (var element in mapZoneElements)
      {
        string windowsTimeZoneId = extractWindowsTimeZoneId(element);
        string unicodeTimeZoneId = extractUnicodeTimeZoneId(element);
        TimeZoneInfo timeZoneInfo = getWindowsTimeZoneInfo(windowsTimeZoneId);

        // Elements with a missing attribute or an unresolvable Windows id are skipped after their
        // warning is recorded.
        if (timeZoneInfo != null && unicodeTimeZoneId != null)
        {
          // The type attribute can list several ids separated by spaces, for example
          // "America/New_York America/Detroit", and each of them gets the same TimeZoneInfo.
          foreach (var singleUnicodeTimeZoneId in unicodeTimeZoneId.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            addTimeZoneToDictionaries(singleUnicodeTimeZoneId, timeZoneInfo, element);
        }
      }
    }

    private TimeZoneInfo getWindowsTimeZoneInfo(string windowsTimeZoneId)
    {
      if (windowsTimeZoneId == null)
        return null;

      TimeZoneInfo timeZoneInfo = null;

      try
      {
        timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(windowsTimeZoneId);
      }
      catch (TimeZoneNotFoundException)
      {
        _initializationWarnings.AppendLine("Unresolvable time zone: " + windowsTimeZoneId);
      }
      catch (Exception ex)
      {
        // Other failures are logged as errors at once instead of joining the warning, and the
        // element is still skipped.
        Log.WriteError(ex.ToString(), "Error Initializing TimeZoneMapper");
      }

      return timeZoneInfo;
    }

    private string extractUnicodeTimeZoneId(XElement mapZone)
    {
      var unicodeTimeZoneId = mapZone.Attribute("type")?.Value;

      if (unicodeTimeZoneId == null)
      {
        _initializationWarnings.AppendLine($"Missing Unicode time zone ID (@type): {mapZone}");
      }

      return unicodeTimeZoneId;
    }

    private string extractWindowsTimeZoneId(XElement mapZone)
    {
      var windowsTimeZoneId = mapZone.Attribute("other")?.Value;

      if (windowsTimeZoneId == null)
      {
        _initializationWarnings.AppendLine($"Missing Windows time zone ID (@other): {mapZone}");
      }

      return windowsTimeZoneId;
    }

    private void addTimeZoneToDictionaries(string unicodeTimeZoneId, TimeZoneInfo timeZoneInfo, XElement mapZone)
    {
      if (!_unicodeTimeZoneIdToTimeZoneInfo.ContainsKey(unicodeTimeZoneId))
      {
        _unicodeTimeZoneIdToTimeZoneInfo[unicodeTimeZoneId] = timeZoneInfo;
      }
      else
      {
        // A repeat that resolves to the same zone is ignored, while a conflicting one only adds a
        // warning and the first mapping stays.
        if (!timeZoneInfo.Equals(_unicodeTimeZoneIdToTimeZoneInfo[unicodeTimeZoneId]))
        {
          _initializationWarnings.AppendLine("Duplicate Unicode time zone ID (@type) " + unicodeTimeZoneId + "; mapped to multiple Windows time zone IDs (@other): " + timeZoneInfo.Id + " and " + _unicodeTimeZoneIdToTimeZoneInfo[unicodeTimeZoneId].Id);
        }
      }

      if (mapZone.Attribute("territory")?.Value == "001")
      {
        // Dictionary.Add throws on a repeated key, so two territory-"001" ids for the same Windows
        // zone make the constructor fail. This entry is added even when the forward map kept
        // another zone for the id.
        _timeZoneInfoToUnicodeTimeZoneId.Add(timeZoneInfo, unicodeTimeZoneId);
      }
    }
  }
}
