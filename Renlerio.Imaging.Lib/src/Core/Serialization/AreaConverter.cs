/*
 * Converts between strings and Area values for TypeConverter-based property handling. Strings are
 * parsed with Area.TryParse, Area values are written with ToAreaString, and any other value passes
 * through or is written with ToString.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Security;

namespace Renlerio.Imaging.Lib.Core.Serialization
{
  public sealed class AreaConverter : TypeConverter
  {
    public override bool CanConvertFrom(ITypeDescriptorContext td, Type t)
    {
      return t == typeof(string);
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      return destinationType == typeof(string);
    }

    public static object ConvertFromString(string value)
    {
      // The success flag from TryParse is not checked, so the caller receives whatever TryParse
      // wrote to r, even when the text did not parse.
      Area.TryParse(value, out var r);
      return r;
    }

    public override object ConvertFrom(ITypeDescriptorContext td, CultureInfo ci, object value)
    {
      if (value is string val)
      {
        Area.TryParse(val, out var r);
        return r;
      }
      else
      {
        // Non-string input is returned unchanged rather than converted or rejected.
        return value;
      }
    }

    [SecurityCritical]
    public override object ConvertTo(ITypeDescriptorContext context,
                                     CultureInfo              culture,
                                     object                   value,
                                     Type                     destinationType)
    {
      if (value is Area a)
      {
        return a.ToAreaString();
      }
      else
      {
        // Null is returned as null here, because calling ToString on it would throw
        // NullReferenceException.
        if (value == null)
        {
          return null;
        }

        return value.ToString();
      }
    }
  }
}
