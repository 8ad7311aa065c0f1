/*
 * Writes an ImageSource as the string form of its Source and rebuilds one from non-blank text.
 * ImageSources that are backed by a visual, or that have no source, are refused for writing.
 */
using Renlerio.Imaging.Lib.Model;

namespace Renlerio.Imaging.Lib.Core.Serialization
{
  public class ImageSourceValueSerializer : ValueSerializer
  {
    public override bool CanConvertToString(object value)
    {
      return value is ImageSource s && !s.IsSourceVisual && s.Source != null;
    }

    public override bool CanConvertFromString(string value)
    {
      if (string.IsNullOrWhiteSpace(value))
      {
        return false;
      }

      // No format check is made: any text that is not blank is accepted.
      return true;
    }

    public override string ConvertToString(object value)
    {
      return ((ImageSource)value).Source.ToString();
    }

    public override object ConvertFromString(string value)
    {
      return new ImageSource(value);
    }
  }
}
