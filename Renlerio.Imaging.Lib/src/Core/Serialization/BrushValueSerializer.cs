/*
 * Writes a SolidBrush as its color string and reads a color string back into a new SolidBrush.
 */
namespace Renlerio.Imaging.Lib.Core.Serialization
{
  public class BrushValueSerializer : ValueSerializer
  {
    public override bool CanConvertToString(object value)
    {
      if (!(value is SolidBrush s))
      {
        return false;
      }

      // Only an opacity of exactly 1 qualifies, because the string holds just the color and any
      // other opacity would be lost on the way back.
      return s.Opacity == 1;
    }

    public override bool CanConvertFromString(string value)
    {
      if (string.IsNullOrWhiteSpace(value))
      {
        return false;
      }

      return Color.TryParse(value, out _);
    }

    public override string ConvertToString(object value)
    {
      // Callers must check CanConvertToString first; any value other than a SolidBrush makes this
      // cast throw InvalidCastException.
      return ((SolidBrush)value).Color.ToString();
    }

    public override object ConvertFromString(string value)
    {
      return new SolidBrush(Color.Parse(value));
    }
  }
}
