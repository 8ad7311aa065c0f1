/*
 * Base serializer whose defaults refuse both directions and return null. Subclasses override the
 * pair they support, and callers check CanConvert before calling Convert.
 */
namespace Renlerio.Imaging.Lib.Core.Serialization
{
  public abstract class ValueSerializer
  {
    public virtual bool CanConvertToString(object value)
    {
      return false;
    }

    public virtual bool CanConvertFromString(string value)
    {
      return false;
    }

    public virtual string ConvertToString(object value)
    {
      return null;
    }

    public virtual object ConvertFromString(string value)
    {
      return null;
    }
  }
}
