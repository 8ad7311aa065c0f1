/*
 * Converts strings to Color through Color.Parse and writes Color values with ToString. Unlike the
 * Area, CornerRadius and Spacing converters, non-string input does not pass through: it becomes a
 * default Color.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Security;

namespace Renlerio.Imaging.Lib.Core.Serialization
{
  public sealed class ColorConverter : TypeConverter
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
      return Color.Parse(value);
    }

    public override object ConvertFrom(ITypeDescriptorContext td, CultureInfo ci, object value)
    {
      if (value is string s)
      {
        return Color.Parse(s);
      }

      // Any non-string input, null included, yields a new default Color instead of being returned
      // as given.
      return new Color();
    }

    [SecurityCritical]
    public override object ConvertTo(ITypeDescriptorContext context,
                                     CultureInfo              culture,
                                     object                   value,
                                     Type                     destinationType)
    {
      // Requires a non-null value: there is no null check, so null throws NullReferenceException.
      return value.ToString();
    }
  }
}
