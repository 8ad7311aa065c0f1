/*
 * Supplies the shared pieces of property styling: visibility and helper settings, abstract hooks
 * for the control style, and static helpers used while loading and combining settings. AddStyle
 * and GetCssFont build the CSS text that derived styles emit. LoadTwoColumnProp and LoadFromJson
 * turn stored strings into objects, returning null or default for settings that are absent. The
 * Merge overloads then combine a generic and a specific value with the specific one taking
 * priority, so an absent specific setting falls back to the generic one.
 */
using System;
using System.Text;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Controls;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    internal abstract class PropertyStyleBase
    {
        #region Public
        /// <summary>
        /// Visible unless the stored text is exactly "False"; the field starts as "True", and
        /// lowercase "false" still counts as visible because string equality here is ordinal.
        /// </summary>
        public bool Visible { get { return this._visible != bool.FalseString; } }
        public string Tooltip { get; protected set; }
        public InputHelperValueDialog InputHelper { get; protected set; }
        public string TimeInterval { get; protected set; }
        public string DisplayFormat { get; protected set; }
        public TwoColumnProp ComboBoxDropDown { get; protected set; }
        public string ShowComboBoxValue { get; protected set; }

        public abstract bool HasControlStyle(ControlType controlType);
        public abstract string GetControlStyle(ControlType controlType, KnownControlProperty excludedPropertyStyles);
        public abstract string GetControlWidth();

        public static void AddStyle(StringBuilder sb, string styleName, string value)
        {
            // Appends one declaration with its trailing semicolon, so successive calls concatenate
            // directly, e.g. "width:50%;text-align:right;".
            sb.Append(styleName + ":" + value + ";");
        }

        public static string GetCssFont(string templateFont)
        {
            // Names that already match CSS families pass through unchanged, the two compound names
            // gain spaces, and anything else, including null, returns null.
            switch (templateFont)
            {
                case "Arial":
                case "Consolas":
                case "Tahoma":
                case "Verdana":
                    return templateFont;
                case "CourierNew":
                    return @"Courier New";
                case "TimesNewRoman":
                    return @"Times New Roman";
                default:
                    return null;  // Don't set the font!
            }
        }
        #endregion

        #region Protected
        protected string _visible = bool.TrueString;

        protected PropertyStyleBase() { }

        protected static string Merge(string generic, string specific)
        {
            return specific ?? generic;
        }

        /// <summary>
        /// Like the string overload, the specific value wins whenever it is non-null; the
        /// generic one is used only when the specific is null.
        /// </summary>
        protected static T Merge<T>(T generic, T specific)
            where T : class
        {
            return specific ?? generic;
        }

        protected static TwoColumnProp Merge(TwoColumnProp generic, TwoColumnProp specific)
        {
            // When only one side exists it is returned as is; when both exist they are combined
            // through their string forms by TwoColumnProp.Merge.
            return specific == null || generic == null
                ? specific ?? generic
                : TwoColumnProp.Merge(generic.ToString(), specific.ToString());
        }

        protected static TwoColumnProp LoadTwoColumnProp(string propString, string defaultProp)
        {
            var tcp = new TwoColumnProp(propString, defaultProp);
            // An empty result becomes null so that Merge treats it as unset and falls back to the
            // generic value.
            return tcp.Count() > 0 ? tcp : null;
        }

        protected static T LoadFromJson<T>(string propString)
        {
            // Empty text and the keyword "Inherit" both yield default(T), which is null for
            // reference types, letting Merge choose the generic value.
            return string.IsNullOrEmpty(propString) || propString == "Inherit"
                ? default(T)
                : Serializer.FromJsonString<T>(propString, null);
        }
        #endregion
    }
}
