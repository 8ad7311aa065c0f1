/*
 * Builds an ImageSource from a string, a Uri or any Visual, and writes one back as a string or
 * Uri. ConvertFrom tests the input types in that order and falls back to an empty ImageSource for
 * anything else. ConvertTo produces output only when the source is set and is not a visual, and
 * returns null in every other case.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Security;
using Renlerio.Imaging.Lib.Model;

namespace Renlerio.Imaging.Lib.Core.Serialization
{
  public sealed class ImageSourceConverter : TypeConverter
  {
    public override bool CanConvertFrom(ITypeDescriptorContext td, Type t)
    {
      // IsAssignableFrom makes any Visual subclass acceptable, not only Visual itself.
      return t == typeof(string) ||
             t == typeof(Uri) ||
             typeof(Visual).IsAssignableFrom(t);
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      return destinationType == typeof(string) || destinationType == typeof(Uri);
    }

    public static object ConvertFromString(string value)
    {
      return new ImageSource(value);
    }

    public override object ConvertFrom(ITypeDescriptorContext td, CultureInfo ci, object value)
    {
      if (value is string s)
      {
        return new ImageSource(s);
      }

      if (value is Uri u)
      {
        return new ImageSource(u);
      }

      if (value is Visual v)
      {
        return new ImageSource(v);
      }

      // Null and unsupported types yield an empty ImageSource rather than an exception.
      return new ImageSource();
    }

    [SecurityCritical]
    public override object ConvertTo(ITypeDescriptorContext context,
                                     CultureInfo              culture,
                                     object                   value,
                                     Type                     destinationType)
    {
      // A visual-backed source has no text or Uri form, so it falls through to null.
      if (value is ImageSource i && i.Source != null && !i.IsSourceVisual)
      {
        if (destinationType == typeof(Uri))
        {
          // A stored Uri is returned as it is; otherwise the Uri(string) constructor parses the
          // source text and throws UriFormatException if it is not an absolute URI.
          return i.Source is Uri u ? u : new Uri(i.Source?.ToString());
        }
        else
        {
          // Any destination other than Uri receives the string form of the source.
          return i.Source.ToString();
        }
      }

      return null;
    }
  }
}
