/*
 * Models an ARGB color whose four byte channels live in the ImagingObject property store. Parse
 * accepts #AARRGGBB, #RRGGBB, #ARGB or #RGB text, or the name of a public static property on
 * Colors. ReadXml and WriteXml round-trip the color through one Color attribute by way of Parse
 * and ToString. A color built by the internal Parse overload can carry a well-known name, which
 * ToString returns instead of hex until any channel is set again. Equality, hashing and the ==
 * operator compare only the four channels, never the name.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;
using Renlerio.Imaging.Lib.Core.Serialization;

namespace Renlerio.Imaging.Lib.Core
{
    [Serializable]
    [TypeConverter(typeof(ColorConverter))]
    public class Color : ImagingObject, IEquatable<Color>
    {
        /// <summary>
        /// All four channels share this callback, so setting any one of them drops the stored
        /// well-known name. Defaults are alpha 255 and zero for red, green and blue.
        /// </summary>
        public static readonly ImagingProperty AlphaProperty = ImagingProperty.Register("Alpha", typeof(byte), typeof(Color), (byte)255, new ImagingPropertyMetadata(argbProperty_PropertyChanged));
        public static readonly ImagingProperty RedProperty = ImagingProperty.Register("Red", typeof(byte), typeof(Color), (byte)0, new ImagingPropertyMetadata(argbProperty_PropertyChanged));
        public static readonly ImagingProperty GreenProperty = ImagingProperty.Register("Green", typeof(byte), typeof(Color), (byte)0, new ImagingPropertyMetadata(argbProperty_PropertyChanged));
        public static readonly ImagingProperty BlueProperty = ImagingProperty.Register("Blue", typeof(byte), typeof(Color), (byte)0, new ImagingPropertyMetadata(argbProperty_PropertyChanged));

        public Color()
            : this(255, 0, 0, 0)
        {
        }

        public Color(byte red, byte green, byte blue)
            : this(255, red, green, blue)
        {
        }

        public Color(byte alpha, byte red, byte green, byte blue)
        {
            Alpha = alpha;
            Red = red;
            Green = green;
            Blue = blue;
        }

        public XmlSchema GetSchema()
        {
            return null;
        }
        
        /// <summary>
        /// A missing Color attribute leaves the current channels untouched, and a malformed one
        /// makes Parse throw FormatException. Only the channel values are copied, so the parsed
        /// color's well-known name is not carried over.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            string colorString = reader.GetAttribute("Color");

            if (colorString != null)
            {
                var color = Color.Parse(colorString);

                Alpha = color.Alpha;
                Red = color.Red;
                Green = color.Green;
                Blue = color.Blue;
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // ToString may write a well-known name instead of hex. ReadXml still reads it back
            // because Parse resolves names through Colors.
            writer.WriteAttributeString("Color", this.ToString());
        }
        
        public bool Equals(Color other)
        {
            // other != null goes through the overloaded operator, which handles a null operand
            // without recursing. The well-known name plays no part.
            return other != null && Alpha == other.Alpha && Red == other.Red && Green == other.Green && Blue == other.Blue;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            Color other = obj as Color;
            return !ReferenceEquals(other, null) && Equals(other);
        }

        /// <summary>
        /// Folds the channels in with the multiplier 397, using the same fields as Equals. Because
        /// the channels are settable, a color used as a dictionary key must not be changed while it
        /// is stored.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = Alpha.GetHashCode();
            hashCode = (hashCode*397) ^ Red.GetHashCode();
            hashCode = (hashCode*397) ^ Green.GetHashCode();
            hashCode = (hashCode*397) ^ Blue.GetHashCode();
            return hashCode;
        }

        private string _wellKnownName;
        public override string ToString()
        {
            return this._wellKnownName ?? this.ToHexString(); 
        }

        public string ToHexString()
        {
            // Emits eight digits with alpha first: alpha 255, red 16, green 0, blue 171 gives
            // #FF1000AB.
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", this.Alpha, this.Red, this.Green, this.Blue);
        }

        /// <summary>
        /// Maps ASCII '0'-'9' to 0-9, and 'a'-'f' or 'A'-'F' to 10-15; any other character throws.
        /// </summary>
        private static int parseHexChar(char c)
        {
            int v = (int) c;
            if (v >= 0x30 && v <= 0x39)
                return v - 0x30;
            if (v >= 0x61 && v <= 0x66)
                return v - 0x61 + 10;
            if (v >= 0x41 && v <= 0x46)
                return v - 0x41 + 10;

            throw new FormatException(string.Format("Invalid hexadecimal character: {0}", c));
        }

        public static Color Parse(string text)
        {
            return Parse(text, null);
        }

        internal static Color Parse(string text, string wellKnownName)
        {
            if (text == null)
                throw new ArgumentNullException("text");

            // The pattern allows exactly 3, 4, 6 or 8 hex digits after '#', so the total length is
            // 4, 5, 7 or 9, and the length tests below pick the layout.
            if (Regex.IsMatch(text, "^#([0-9a-fA-F]{8}|[0-9a-fA-F]{6}|[0-9a-fA-F]{4}|[0-9a-fA-F]{3})$"))
            {
                int a = 255;
                int r,g,b;

                // Nine characters mean #AARRGGBB, so #80FF0000 gives alpha 8*16+0 = 128 and red
                // 255.
                if (text.Length > 7)
                {
                    a = parseHexChar(text[1])*16 + parseHexChar(text[2]);
                    r = parseHexChar(text[3])*16 + parseHexChar(text[4]);
                    g = parseHexChar(text[5])*16 + parseHexChar(text[6]);
                    b = parseHexChar(text[7])*16 + parseHexChar(text[8]);
                }
                else if (text.Length > 5)
                {
                    // Seven characters mean #RRGGBB, with alpha left at 255.
                    r = parseHexChar(text[1])*16 + parseHexChar(text[2]);
                    g = parseHexChar(text[3])*16 + parseHexChar(text[4]);
                    b = parseHexChar(text[5])*16 + parseHexChar(text[6]);
                }
                else if (text.Length > 4)
                {
                    // Five characters mean #ARGB. Each digit d becomes d + d*16, so 'A' (10)
                    // becomes 170, the same as AA.
                    a = parseHexChar(text[1]);
                    a += a*16;
                    r = parseHexChar(text[2]);
                    r += r*16;
                    g = parseHexChar(text[3]);
                    g += g*16;
                    b = parseHexChar(text[4]);
                    b += b*16;
                }
                else
                {
                    // Four characters mean #RGB, widened the same way, with alpha left at 255.
                    r = parseHexChar(text[1]);
                    r += r *16;
                    g = parseHexChar(text[2]);
                    g += g*16;
                    b = parseHexChar(text[3]);
                    b += b*16;
                }

                // The object initializer sets the name after the constructor's setters have run,
                // so their change callbacks cannot clear it.
                return new Color((byte) a, (byte) r, (byte) g, (byte) b)
                {
                    _wellKnownName = wellKnownName
                };
            }

            // Text that is not hex is treated as a case-sensitive public property name on Colors
            // and read statically. A missing property, or a value that is not a Color, falls
            // through to the FormatException.
            var colorProp = typeof (Colors).GetProperty(text);
            if (colorProp != null)
            {
                var colorObj = colorProp.GetValue(null) as Color;
                if (colorObj != null)
                    return colorObj;
            }
                
            throw new FormatException("Unable to parse color, invalid value specified: '" + text + "'");
        }

        /// <summary>
        /// Any exception from Parse, including ArgumentNullException for null text, is caught and
        /// reported as false, with color set to null.
        /// </summary>
        public static bool TryParse(string text, out Color color)
        {
            try
            {
                color = Parse(text);
                return color != null;
            }
            catch
            {
                color = null;
                return false;
            }
        }

        public byte Alpha
        {
            get { return (byte)GetValue(AlphaProperty); }
            set { SetValue(AlphaProperty, value); }
        }

        public byte Red
        {
            get { return (byte)GetValue(RedProperty); }
            set { SetValue(RedProperty, value); }
        }

        public byte Green
        {
            get { return (byte)GetValue(GreenProperty); }
            set { SetValue(GreenProperty, value); }
        }

        public byte Blue
        {
            get { return (byte)GetValue(BlueProperty); }
            set { SetValue(BlueProperty, value); }
        }

        private static void argbProperty_PropertyChanged(object sender, ImagingPropertyChangedEventArgs args)
        {
            ((Color) sender)._wellKnownName = null;
        }

        public static bool operator ==(Color a, Color b)
        {
            // The static object.Equals calls avoid re-entering this operator. Two nulls are equal,
            // and one null is unequal to any color.
            if (Equals(a, null) && Equals(b, null))
                return true;

            if (Equals(a, null) || Equals(b, null))
                return false;

            return a.Alpha == b.Alpha && a.Red == b.Red && a.Green == b.Green && a.Blue == b.Blue;
        }

        public static bool operator !=(Color a, Color b)
        {
            return !(a == b);
        }
    }
}
