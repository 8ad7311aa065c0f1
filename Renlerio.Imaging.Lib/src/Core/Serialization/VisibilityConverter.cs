/*
 * Maps bool and string input to Visibility and converts Visibility to bool. True becomes Visible
 * and false becomes Hidden; any other string must be an enum member name. When converting to bool,
 * only Visible gives true.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Security;

namespace Renlerio.Imaging.Lib.Core.Serialization
{
  public sealed class VisibilityConverter : TypeConverter
  {
    public override bool CanConvertFrom(ITypeDescriptorContext td, Type t)
    {
      return t == typeof(bool) || t == typeof(string);
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      return destinationType == typeof(bool);
    }

    public static object ConvertFromString(string value)
    {
      // bool.TryParse ignores case, so "True" and "false" are caught here before the enum parse.
      if (bool.TryParse(value, out var b))
      {
        return b ? Visibility.Visible : Visibility.Hidden;
      }

      // Enum.Parse is case-sensitive; it throws ArgumentException for unknown names and
      // ArgumentNullException for null.
      return (Visibility)Enum.Parse(typeof(Visibility), value);
    }

    public override object ConvertFrom(ITypeDescriptorContext td, CultureInfo ci, object value)
    {
      if (value is bool b)
      {
        return b ? Visibility.Visible : Visibility.Hidden;
      }

      // Input that is neither bool nor string becomes null through the as cast, so Enum.Parse then
      // throws ArgumentNullException.
      return ConvertFromString(value as string);
    }

    [SecurityCritical]
    public override object ConvertTo(ITypeDescriptorContext context,
                                     CultureInfo              culture,
                                     object                   value,
                                     Type                     destinationType)
    {
      if (destinationType == typeof(bool))
      {
        // The value must be a boxed Visibility; any other type throws InvalidCastException when
        // unboxed.
        return (Visibility)value == Visibility.Visible;
      }

      // CanConvertTo reports only bool, yet any other destination type still receives the ToString
      // form here.
      return value.ToString();
    }
  }
}
