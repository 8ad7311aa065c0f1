/*
 * Holds a fixed table of named colors, each exposed as a static read-only property that is built
 * once, when the type is first used, by passing a hex text value and the matching name to
 * Color.Parse. Each property is getter-only, so every read of the same name returns the value
 * stored during type initialization, and callers cannot replace it. The class is sealed and has no
 * instance members.
 */
namespace Renlerio.Imaging.Lib.Core
{
	/// <summary>
	/// Represents a set of named web style colors.
	/// </summary>
	public sealed class Colors
	{
		/// <summary>
		/// Entries are in alphabetical order by name, and each passes its own property name as the
		/// second argument; keep both when adding a color. All initializers run together in the
		/// static initializer, so if Color.Parse throws for any one text value, the type fails to
		/// initialize and every color in the table becomes unusable, not only the bad one.
		/// </summary>
		public static Color AliceBlue { get; } = Color.Parse("#FFF0F8FF", "AliceBlue");
		public static Color AntiqueWhite { get; } = Color.Parse("#FFFAEBD7", "AntiqueWhite");
		public static Color Aqua { get; } = Color.Parse("#FF00FFFF", "Aqua");
		public static Color Aquamarine { get; } = Color.Parse("#FF7FFFD4", "Aquamarine");
		public static Color Azure { get; } = Color.Parse("#FFF0FFFF", "Azure");
		public static Color Beige { get; } = Color.Parse("#FFF5F5DC", "Beige");
		public static Color Bisque { get; } = Color.Parse("#FFFFE4C4", "Bisque");
		public static Color Black { get; } = Color.Parse("#FF000000", "Black");
		public static Color BlanchedAlmond { get; } = Color.Parse("#FFFFEBCD", "BlanchedAlmond");
		public static Color Blue { get; } = Color.Parse("#FF0000FF", "Blue");
		public static Color BlueViolet { get; } = Color.Parse("#FF8A2BE2", "BlueViolet");
		public static Color Brown { get; } = Color.Parse("#FFA52A2A", "Brown");
		public static Color BurlyWood { get; } = Color.Parse("#FFDEB887", "BurlyWood");
		public static Color CadetBlue { get; } = Color.Parse("#FF5F9EA0", "CadetBlue");
		public static Color Chartreuse { get; } = Color.Parse("#FF7FFF00", "Chartreuse");
		public static Color Chocolate { get; } = Color.Parse("#FFD2691E", "Chocolate");
		public static Color Coral { get; } = Color.Parse("#FFFF7F50", "Coral");
		public static Color CornflowerBlue { get; } = Color.Parse("#FF6495ED", "CornflowerBlue");
		public static Color Cornsilk { get; } = Color.Parse("#FFFFF8DC", "Cornsilk");
		public static Color Crimson { get; } = Color.Parse("#FFDC143C", "Crimson");
		/// <summary>
		/// Cyan is given the same text value as Aqua and differs only in the name passed. Whether
		/// the two compare equal depends on how Color compares the parsed name.
		/// </summary>
		public static Color Cyan { get; } = Color.Parse("#FF00FFFF", "Cyan");
		public static Color DarkBlue { get; } = Color.Parse("#FF00008B", "DarkBlue");
		public static Color DarkCyan { get; } = Color.Parse("#FF008B8B", "DarkCyan");
		public static Color DarkGoldenrod { get; } = Color.Parse("#FFB8860B", "DarkGoldenrod");
		public static Color DarkGray { get; } = Color.Parse("#FFA9A9A9", "DarkGray");
		public static Color DarkGreen { get; } = Color.Parse("#FF006400", "DarkGreen");
		public static Color DarkKhaki { get; } = Color.Parse("#FFBDB76B", "DarkKhaki");
		public static Color DarkMagenta { get; } = Color.Parse("#FF8B008B", "DarkMagenta");
		public static Color DarkOliveGreen { get; } = Color.Parse("#FF556B2F", "DarkOliveGreen");
		public static Color DarkOrange { get; } = Color.Parse("#FFFF8C00", "DarkOrange");
		public static Color DarkOrchid { get; } = Color.Parse("#FF9932CC", "DarkOrchid");
		public static Color DarkRed { get; } = Color.Parse("#FF8B0000", "DarkRed");
		public static Color DarkSalmon { get; } = Color.Parse("#FFE9967A", "DarkSalmon");
		public static Color DarkSeaGreen { get; } = Color.Parse("#FF8FBC8F", "DarkSeaGreen");
		public static Color DarkSlateBlue { get; } = Color.Parse("#FF483D8B", "DarkSlateBlue");
		public static Color DarkSlateGray { get; } = Color.Parse("#FF2F4F4F", "DarkSlateGray");
		public static Color DarkTurquoise { get; } = Color.Parse("#FF00CED1", "DarkTurquoise");
		public static Color DarkViolet { get; } = Color.Parse("#FF9400D3", "DarkViolet");
		public static Color DeepPink { get; } = Color.Parse("#FFFF1493", "DeepPink");
		public static Color DeepSkyBlue { get; } = Color.Parse("#FF00BFFF", "DeepSkyBlue");
		public static Color DimGray { get; } = Color.Parse("#FF696969", "DimGray");
		public static Color DodgerBlue { get; } = Color.Parse("#FF1E90FF", "DodgerBlue");
		public static Color Firebrick { get; } = Color.Parse("#FFB22222", "Firebrick");
		public static Color FloralWhite { get; } = Color.Parse("#FFFFFAF0", "FloralWhite");
		public static Color ForestGreen { get; } = Color.Parse("#FF228B22", "ForestGreen");
		/// <summary>
		/// Fuchsia and Magenta also share one text value and differ only in their names.
		/// </summary>
		public static Color Fuchsia { get; } = Color.Parse("#FFFF00FF", "Fuchsia");
		public static Color Gainsboro { get; } = Color.Parse("#FFDCDCDC", "Gainsboro");
		public static Color GhostWhite { get; } = Color.Parse("#FFF8F8FF", "GhostWhite");
		public static Color Gold { get; } = Color.Parse("#FFFFD700", "Gold");
		public static Color Goldenrod { get; } = Color.Parse("#FFDAA520", "Goldenrod");
		public static Color Gray { get; } = Color.Parse("#FF808080", "Gray");
		public static Color Green { get; } = Color.Parse("#FF008000", "Green");
		public static Color GreenYellow { get; } = Color.Parse("#FFADFF2F", "GreenYellow");
		public static Color Honeydew { get; } = Color.Parse("#FFF0FFF0", "Honeydew");
		public static Color HotPink { get; } = Color.Parse("#FFFF69B4", "HotPink");
		public static Color IndianRed { get; } = Color.Parse("#FFCD5C5C", "IndianRed");
		public static Color Indigo { get; } = Color.Parse("#FF4B0082", "Indigo");
		public static Color Ivory { get; } = Color.Parse("#FFFFFFF0", "Ivory");
		public static Color Khaki { get; } = Color.Parse("#FFF0E68C", "Khaki");
		public static Color Lavender { get; } = Color.Parse("#FFE6E6FA", "Lavender");
		public static Color LavenderBlush { get; } = Color.Parse("#FFFFF0F5", "LavenderBlush");
		public static Color LawnGreen { get; } = Color.Parse("#FF7CFC00", "LawnGreen");
		public static Color LemonChiffon { get; } = Color.Parse("#FFFFFACD", "LemonChiffon");
		public static Color LightBlue { get; } = Color.Parse("#FFADD8E6", "LightBlue");
		public static Color LightCoral { get; } = Color.Parse("#FFF08080", "LightCoral");
		public static Color LightCyan { get; } = Color.Parse("#FFE0FFFF", "LightCyan");
		public static Color LightGoldenrodYellow { get; } = Color.Parse("#FFFAFAD2", "LightGoldenrodYellow");
		public static Color LightGray { get; } = Color.Parse("#FFD3D3D3", "LightGray");
		public static Color LightGreen { get; } = Color.Parse("#FF90EE90", "LightGreen");
		public static Color LightPink { get; } = Color.Parse("#FFFFB6C1", "LightPink");
		public static Color LightSalmon { get; } = Color.Parse("#FFFFA07A", "LightSalmon");
		public static Color LightSeaGreen { get; } = Color.Parse("#FF20B2AA", "LightSeaGreen");
		public static Color LightSkyBlue { get; } = Color.Parse("#FF87CEFA", "LightSkyBlue");
		public static Color LightSlateGray { get; } = Color.Parse("#FF778899", "LightSlateGray");
		public static Color LightSteelBlue { get; } = Color.Parse("#FFB0C4DE", "LightSteelBlue");
		public static Color LightYellow { get; } = Color.Parse("#FFFFFFE0", "LightYellow");
		public static Color Lime { get; } = Color.Parse("#FF00FF00", "Lime");
		public static Color LimeGreen { get; } = Color.Parse("#FF32CD32", "LimeGreen");
		public static Color Linen { get; } = Color.Parse("#FFFAF0E6", "Linen");
		public static Color Magenta { get; } = Color.Parse("#FFFF00FF", "Magenta");
		public static Color Maroon { get; } = Color.Parse("#FF800000", "Maroon");
		public static Color MediumAquamarine { get; } = Color.Parse("#FF66CDAA", "MediumAquamarine");
		public static Color MediumBlue { get; } = Color.Parse("#FF0000CD", "MediumBlue");
		public static Color MediumOrchid { get; } = Color.Parse("#FFBA55D3", "MediumOrchid");
		public static Color MediumPurple { get; } = Color.Parse("#FF9370DB", "MediumPurple");
		public static Color MediumSeaGreen { get; } = Color.Parse("#FF3CB371", "MediumSeaGreen");
		public static Color MediumSlateBlue { get; } = Color.Parse("#FF7B68EE", "MediumSlateBlue");
		public static Color MediumSpringGreen { get; } = Color.Parse("#FF00FA9A", "MediumSpringGreen");
		public static Color MediumTurquoise { get; } = Color.Parse("#FF48D1CC", "MediumTurquoise");
		public static Color MediumVioletRed { get; } = Color.Parse("#FFC71585", "MediumVioletRed");
		public static Color MidnightBlue { get; } = Color.Parse("#FF191970", "MidnightBlue");
		public static Color MintCream { get; } = Color.Parse("#FFF5FFFA", "MintCream");
		public static Color MistyRose { get; } = Color.Parse("#FFFFE4E1", "MistyRose");
		public static Color Moccasin { get; } = Color.Parse("#FFFFE4B5", "Moccasin");
		public static Color NavajoWhite { get; } = Color.Parse("#FFFFDEAD", "NavajoWhite");
		public static Color Navy { get; } = Color.Parse("#FF000080", "Navy");
		public static Color OldLace { get; } = Color.Parse("#FFFDF5E6", "OldLace");
		public static Color Olive { get; } = Color.Parse("#FF808000", "Olive");
		public static Color OliveDrab { get; } = Color.Parse("#FF6B8E23", "OliveDrab");
		public static Color Orange { get; } = Color.Parse("#FFFFA500", "Orange");
		public static Color OrangeRed { get; } = Color.Parse("#FFFF4500", "OrangeRed");
		public static Color Orchid { get; } = Color.Parse("#FFDA70D6", "Orchid");
		public static Color PaleGoldenrod { get; } = Color.Parse("#FFEEE8AA", "PaleGoldenrod");
		public static Color PaleGreen { get; } = Color.Parse("#FF98FB98", "PaleGreen");
		public static Color PaleTurquoise { get; } = Color.Parse("#FFAFEEEE", "PaleTurquoise");
		public static Color PaleVioletRed { get; } = Color.Parse("#FFDB7093", "PaleVioletRed");
		public static Color PapayaWhip { get; } = Color.Parse("#FFFFEFD5", "PapayaWhip");
		public static Color PeachPuff { get; } = Color.Parse("#FFFFDAB9", "PeachPuff");
		public static Color Peru { get; } = Color.Parse("#FFCD853F", "Peru");
		public static Color Pink { get; } = Color.Parse("#FFFFC0CB", "Pink");
		public static Color Plum { get; } = Color.Parse("#FFDDA0DD", "Plum");
		public static Color PowderBlue { get; } = Color.Parse("#FFB0E0E6", "PowderBlue");
		public static Color Purple { get; } = Color.Parse("#FF800080", "Purple");
		public static Color Red { get; } = Color.Parse("#FFFF0000", "Red");
		public static Color RosyBrown { get; } = Color.Parse("#FFBC8F8F", "RosyBrown");
		public static Color RoyalBlue { get; } = Color.Parse("#FF4169E1", "RoyalBlue");
		public static Color SaddleBrown { get; } = Color.Parse("#FF8B4513", "SaddleBrown");
		public static Color Salmon { get; } = Color.Parse("#FFFA8072", "Salmon");
		public static Color SandyBrown { get; } = Color.Parse("#FFF4A460", "SandyBrown");
		public static Color SeaGreen { get; } = Color.Parse("#FF2E8B57", "SeaGreen");
		public static Color SeaShell { get; } = Color.Parse("#FFFFF5EE", "SeaShell");
		public static Color Sienna { get; } = Color.Parse("#FFA0522D", "Sienna");
		public static Color Silver { get; } = Color.Parse("#FFC0C0C0", "Silver");
		public static Color SkyBlue { get; } = Color.Parse("#FF87CEEB", "SkyBlue");
		public static Color SlateBlue { get; } = Color.Parse("#FF6A5ACD", "SlateBlue");
		public static Color SlateGray { get; } = Color.Parse("#FF708090", "SlateGray");
		public static Color Snow { get; } = Color.Parse("#FFFFFAFA", "Snow");
		public static Color SpringGreen { get; } = Color.Parse("#FF00FF7F", "SpringGreen");
		public static Color SteelBlue { get; } = Color.Parse("#FF4682B4", "SteelBlue");
		public static Color Tan { get; } = Color.Parse("#FFD2B48C", "Tan");
		public static Color Teal { get; } = Color.Parse("#FF008080", "Teal");
		public static Color Thistle { get; } = Color.Parse("#FFD8BFD8", "Thistle");
		public static Color Tomato { get; } = Color.Parse("#FFFF6347", "Tomato");
		/// <summary>
		/// Transparent is the only entry whose text value does not start with #FF. Every other
		/// entry shares that leading pair.
		/// </summary>
		public static Color Transparent { get; } = Color.Parse("#00FFFFFF", "Transparent");
		public static Color Turquoise { get; } = Color.Parse("#FF40E0D0", "Turquoise");
		public static Color Violet { get; } = Color.Parse("#FFEE82EE", "Violet");
		public static Color Wheat { get; } = Color.Parse("#FFF5DEB3", "Wheat");
		public static Color White { get; } = Color.Parse("#FFFFFFFF", "White");
		public static Color WhiteSmoke { get; } = Color.Parse("#FFF5F5F5", "WhiteSmoke");
		public static Color Yellow { get; } = Color.Parse("#FFFFFF00", "Yellow");
		public static Color YellowGreen { get; } = Color.Parse("#FF9ACD32", "YellowGreen");
	}
}
