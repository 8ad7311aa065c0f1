/*
 * Converts between strings and CornerRadius values for TypeConverter-based property handling.
 * Strings go through CornerRadius.TryParse and CornerRadius values come out through
 * ToCornerRadiusString. Other inputs to ConvertFrom are returned unchanged, and ConvertTo writes
 * other non-null values with ToString.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Security;

namespace Renlerio.Imaging.Lib.Core.Serialization
{
  public sealed class CornerRadiusConverter : TypeConverter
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
      // The bool from TryParse is ignored, so whatever TryParse wrote to r is returned, even when
      // parsing failed.
      CornerRadius.TryParse(value, out var r);
      return r;
    }

    public override object ConvertFrom(ITypeDescriptorContext td, CultureInfo ci, object value)
    {
      if (value is string val)
      {
        CornerRadius.TryParse(val, out var r);
        return r;
      }
      else
      {
        // Non-string input passes through unchanged.
        return value;
      }
    }

    [SecurityCritical]
    public override object ConvertTo(ITypeDescriptorContext context,
                                     CultureInfo              culture,
                                     object                   value,
                                     Type                     destinationType)
    {
      if (value is CornerRadius c)
      {
        return c.ToCornerRadiusString();
      }
      else
      {
        // Null maps to null, which avoids calling ToString on it.
        if (value == null)
        {
          return null;
        }

        return value.ToString();
      }
    }
  }
}
