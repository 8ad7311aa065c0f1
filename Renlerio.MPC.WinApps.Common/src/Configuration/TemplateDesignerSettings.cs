/*
 * Gives static access to template designer settings. The "Renlerio/templateDesigner" configuration
 * section is read once, lazily, into Impl, and default values are used when the section is absent.
 * WorkingFolder is a separate static path that defaults to NamedPath.MPCDatabasePath and is
 * expanded for environment variables on every read. The expert designer part stores a font as
 * XML-serializable name, size and style flags, and GetFont turns them into a System.Drawing.Font.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Xml;
using System.Xml.Serialization;

using Renlerio.Common;
using Renlerio.Common.Configuration;

namespace Renlerio.MPC.WinApps.Common.Configuration
{
    /// <summary>
    /// Static access to the template designer settings read from the "Renlerio/templateDesigner"
    /// config section. This class cannot be instantiated.
    /// </summary>
    public sealed class TemplateDesignerSettings
    {
		/// <summary>
		/// Stored unexpanded; expansion happens in the getter, so a value such as "%TEMP%\x" keeps
		/// its variable form here.
		/// </summary>
		private static string _workingFolder;

		private TemplateDesignerSettings() {}

		public static bool Validate()
		{
			try
			{
				// Reading Instance runs ImplProvider's static constructor; if reading the section
				// throws, a TypeInitializationException lands here. The CLR keeps a failed type
				// initializer failed, so later calls keep returning false and DesignerSettings
				// keeps throwing.
				Impl implSettings = Impl.Instance;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		#region Configuration
		public static string WorkingFolder
		{
			get
			{
				// Assigning null brings back the default path on the next read.
				if (_workingFolder == null)
				{
                    _workingFolder = NamedPath.MPCDatabasePath;
				}

				// Variables that are not defined are left as written in the returned string.
				return Environment.ExpandEnvironmentVariables(_workingFolder);
			}
			set
			{
				_workingFolder = value;
			}
		}

		public static ExpertDesignerSettings DesignerSettings
		{
			get
			{
				return Impl.Instance.DesignerSettings;
			}
		}

		#region Handler
		private class Handler : ConfigSectionHandlerBase
		{
			protected override Type DeserializedType
			{
				get
				{
					// Names Impl as the type this section handler works with.
					return typeof(Impl);
				}
			}
		}
		#endregion

		#region Impl
		/// <summary>
		/// The root name has to match the element name of the configuration section.
		/// </summary>
		[XmlRootAttribute("templateDesigner")]
		public sealed class Impl
		{
			internal static Impl Instance
			{
				get
				{
					return ImplProvider.Instance;
				}
			}

			private ExpertDesignerSettings _expertDesigner;

			[XmlElement("expertDesigner")]
			public ExpertDesignerSettings DesignerSettings
			{
				get
				{
					if (_expertDesigner == null)
					{
						_expertDesigner = new ExpertDesignerSettings();
					}

					return _expertDesigner;
				}
				set
				{
					_expertDesigner = value;
				}
			}

			#region ImplProvider
			/// <summary>
			/// Nested so that its static constructor runs only when Instance is first used, not
			/// when the outer types load.
			/// </summary>
			private class ImplProvider
			{
				internal static readonly Impl Instance;

				static ImplProvider()
				{
					// A missing section (null) or a section of another type gives a default Impl;
					// exceptions thrown by GetSection propagate.
					Instance
						= ConfigurationManager.GetSection("Renlerio/templateDesigner") as Impl
						?? new Impl();
				}
			}
			#endregion
		}
		#endregion
		#endregion

		#region Expert Designer
		[XmlRootAttribute("expertDesigner")]
		public sealed class ExpertDesignerSettings
		{
			[XmlRootAttribute("font")]
			public sealed class FontSettingsImpl
			{
				/// <summary>
				/// Defaults used when no font is configured: Courier New, 10 points, regular.
				/// </summary>
				private string _name = "Courier New";
				private float _size = 10;
				private FontStyle _style = FontStyle.Regular;

				public static FontSettingsImpl FromFont(Font font)
				{
					FontSettingsImpl retVal = new FontSettingsImpl {
						_name = font.Name,
						_size = font.SizeInPoints,
						_style = font.Style,
					};

					return retVal;
				}

				[XmlElement("name")]
				public string Name
				{
					get
					{
						return _name;
					}
					set
					{
						_name = value;
					}
				}

				[XmlElement("size")]
				public float Size
				{
					get
					{
						return _size;
					}
					set
					{
						_size = value;
					}
				}

				/// <summary>
				/// The style is serialized as four separate booleans; each setter changes only its
				/// own bit, so the order in which they are deserialized does not matter.
				/// </summary>
				[XmlElement("bold")]
				public bool Bold
				{
					get
					{
						return isStyleBitSet(FontStyle.Bold);
					}
					set
					{
						setStyleBit(FontStyle.Bold, value);
					}
				}

				[XmlElement("italic")]
				public bool Italic
				{
					get
					{
						return isStyleBitSet(FontStyle.Italic);
					}
					set
					{
						setStyleBit(FontStyle.Italic, value);
					}
				}

				[XmlElement("underline")]
				public bool Underline
				{
					get
					{
						return isStyleBitSet(FontStyle.Underline);
					}
					set
					{
						setStyleBit(FontStyle.Underline, value);
					}
				}

				[XmlElement("strikeout")]
				public bool Strikeout
				{
					get
					{
						return isStyleBitSet(FontStyle.Strikeout);
					}
					set
					{
						setStyleBit(FontStyle.Strikeout, value);
					}
				}

				private bool isStyleBitSet(FontStyle style)
				{
					// The FontStyle bits are positive (Bold 1, Italic 2, Underline 4, Strikeout
					// 8), so any overlap gives a value greater than zero.
					return (_style & style) > 0;
				}

				private void setStyleBit(FontStyle style, bool setBit)
				{
					if (setBit)
					{
						_style |= style;
					}
					else
					{
						// Clears a single bit: Bold|Italic is 3, and 3 & ~1 leaves 2, which is
						// Italic.
						_style = _style & ~style;
					}
				}

				internal Font GetFont()
				{
					// Each call creates a new Font that the caller owns and should dispose; a size
					// of zero or less makes the constructor throw ArgumentException.
					return new Font(_name, _size, _style, GraphicsUnit.Point);
				}
			}

			public Font GetFont()
			{
				return this.FontSettings.GetFont();
			}

			private FontSettingsImpl _fontSettings;

			[XmlElement("font")]
			public FontSettingsImpl FontSettings
			{
				get
				{
					// Created on first read, so GetFont works even when the configuration has no
					// font element.
					if (_fontSettings == null)
					{
						_fontSettings = new FontSettingsImpl();
					}
					return _fontSettings;
				}
				set
				{
					_fontSettings = value;
				}
			}
		}
		#endregion
	}
}
