/*
 * Helpers for the horizontal grid layout writer: they classify properties and size modes, build
 * the extra HTML attributes for combo boxes and range sliders, resolve column captions and sort
 * identifiers, and emit option image tags. Column ids that start with "$" name built-in option
 * columns, such as option ID, description, price, image and links. Any other id refers to a
 * configurator property. The caption and sort-id lookups both switch on these "$" ids, so a new
 * built-in column must be added to both switches. GridHelper is stateless, and only its image-tag
 * builder is shown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using Renlerio.Common.Configurator;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.UI;
using Renlerio.MPC.Common.Web;
using Renlerio.MPC.WebComponents.Configurator.UI.Controls;

namespace Renlerio.MPC.WebComponents.Configurator.UI.Controls
{
    public sealed partial class PropertyGridBuilder
    {
        internal sealed partial class GridLayoutWriter
        {
            private partial class HorizGrid
            {
                /// <summary>
                /// True only for control types "T" or "N"; a null prop compares null against both
                /// strings and so yields false.
                /// </summary>
                private static Boolean isDynamicInput(PropertyBase prop)
                {
                    Boolean isDynamicInput = prop?.Defn.ControlType == "T"
                        || prop?.Defn.ControlType == "N"
                        ;
                    return isDynamicInput;
                }

                /// <summary>
                /// Case-sensitive exact match on "Auto" or "Minimize"; null or any other mode
                /// returns false.
                /// </summary>
                private static Boolean hasAutoLayout(String gridSizeMode)
                {
                    Boolean hasAutoLayout = gridSizeMode == "Auto"
                        || gridSizeMode == "Minimize"
                        ;
                    return hasAutoLayout;
                }

                /// <summary>
                /// Always returns a list, which is empty for property types other than combo box
                /// and range slider.
                /// </summary>
                private List<StringPair> getPropCustomAttributes(PropertyBase prop, PropertyGridValue pgv = null)
                {
                    var customAttributes = new List<StringPair>();
                    if (prop is Renlerio.MPC.WebComponents.Configurator.UI.Controls.Properties.PropComboBox)
                    {
                        customAttributes.Add(new StringPair("cboBorderless", "true"));
                        customAttributes.Add(new StringPair("cboDropDownGap", "0"));
                        customAttributes.Add(new StringPair("cboWidth", "100%"));
                        // The preview value is HTML-encoded because it is written into an
                        // attribute value.
                        if (pgv != null && pgv.IsPreviewable)
                        {
                            customAttributes.Add(new StringPair("pv", System.Web.HttpUtility.HtmlEncode(prop.GetStaticDisplayValue(pgv, false, null, false))));
                        }
                    }
                    else if (prop is Renlerio.MPC.WebComponents.Configurator.UI.Controls.Properties.PropRangeSlider)
                    {
                        customAttributes.Add(new StringPair("sliderWidth", "100%"));
                    }
                    return customAttributes;
                }

                /// <summary>
                /// Pairs a column's property id with the fixed flag that tryGetPropertyCaption
                /// reports for it.
                /// </summary>
                struct PropToRender
                {
                    public readonly string PropId;
                    public readonly bool IsFixed;

                    public PropToRender(string propId, bool isFixed)
                    {
                        PropId = propId;
                        IsFixed = isFixed;
                    }
                }

                /// <summary>
                /// The return value says whether the column is fixed, not whether a caption was
                /// found, so result can be null even when this returns true. Header text from the
                /// style takes precedence over every other caption source. Example: "$OptionDesc"
                /// with no header text sets result to strings["CG_OPTIONDESC"] and returns true.
                /// </summary>
                private Boolean tryGetPropertyCaption(String propId, PropertyBase prop, GridLayoutPropertyStyle style, StringCacheEntry strings, out String result)
                {
                    Boolean isFixedProp = false;
                    result = null;
                    if (style.HasHeaderText)
                        result = style.GetHeaderText(_locData);

                    // A "$" id that neither switch case matches is not fixed, and its caption can
                    // come only from the header text.
                    if (propId.StartsWith("$"))
                    {
                        String captionToken = null;
                        switch (propId)
                        {
                            case "$OptionID": captionToken = "CG_OPTIONID"; break;
                            case "$OptionDesc": captionToken = "CG_OPTIONDESC"; break;
                            case "$OptionLongDesc": captionToken = "CG_OPTIONLONGDESC"; break;
                            case "$OptionImage": captionToken = "CG_OPTIONIMAGE"; break;
                            case "$OptionPrice": captionToken = "CG_OPTIONPRICE"; break;
                            case "$OptionInfoLink":
                            case "$CloneOptionLink":
                            case "$NewOptionLink":
                            case "$ChildConfigControls":
                            case "$ObjectLink":
                            case "$ObjectLinkSet":
                                // These built-in columns are fixed but have no default caption
                                // token, so their caption is null unless the style supplies header
                                // text.
                                isFixedProp = true;
                                break;
                        }

                        if (captionToken != null)
                        {
                            isFixedProp = true;
                            if (result == null)
                            {
                                result = strings[captionToken];
                            }
                        }
                    }
                    else if (prop != null)
                    {
                        // Any non-"$" id that resolves to a property is fixed, and its caption
                        // falls back to the property's own Caption.
                        isFixedProp = true;
                        if (result == null)
                            result = style.HasHeaderText ? style.GetHeaderText(_locData) : prop.Caption;
                    }

                    return isFixedProp;
                }

                /// <summary>
                /// Null means the column cannot be sorted. Example: "$OptionPrice" yields "$"
                /// followed by the OptionPrice enum name. Ids that no case matches, including
                /// "$ObjectLink", use the property's ClientId, or null when prop is null.
                /// </summary>
                private String getSortId(String propId, PropertyBase prop)
                {
                    String sortId;

                    switch (propId)
                    {
                        case "$OptionID": sortId = "$" + OptionSortOrderProperty.OptionId.ToString(); break;
                        case "$OptionDesc": sortId = "$" + OptionSortOrderProperty.OptionDesc.ToString(); break;
                        case "$OptionPrice": sortId = "$" + OptionSortOrderProperty.OptionPrice.ToString(); break;
                        case "$OptionLongDesc": sortId = null; break;
                        case "$OptionImage": sortId = null; break;
                        case "$OptionInfoLink": sortId = null; break;
                        case "$CloneOptionLink": sortId = null; break;
                        case "$NewOptionLink": sortId = null; break;
                        case "$ChildConfigControls": sortId = null; break;
                        default: sortId = prop?.Defn.ClientId; break;
                    }

                    return sortId;
                }
            }

            private static class GridHelper
            {
                public static String BuildImageTag(CategoryOption option, GridLayoutPropertyStyle style)
                {
                    // Options without an image URL produce no markup at all.
                    if (String.IsNullOrEmpty(option.ImageUrl))
                        return null;

                    String sizeStyle = null;
                    if (style != null)
                    {
                        String imageWidth = style.GetSetting("ImageWidth");
                        String imageHeight = style.GetSetting("ImageHeight");
                        // The style attribute is emitted only when at least one size setting
                        // exists. Example: ImageWidth "40px" alone gives " style='width:40px;'".
                        if (imageWidth != null || imageHeight != null)
                        {
                            var sb = new StringBuilder();
                            sb.Append(" style='");
                            if (imageWidth != null)
                            {
                                sb.Append("width:");
                                sb.Append(imageWidth);
                                sb.Append(";");
                            }
                            if (imageHeight != null)
                            {
                                sb.Append("height:");
                                sb.Append(imageHeight);
                                sb.Append(";");
                            }
                            sb.Append("'");
                            sizeStyle = sb.ToString();
                        }
                    }

                    // The image URL is resolved through WebPath as a relative option-image path,
                    // and any size style follows the src attribute.
                    return "<img src='" + WebPath.GetPath(WebPathEntry.OptionImage, option.ImageUrl, WebPathType.Relative) + "'" + sizeStyle + " />";
                }
            }
        }
    }
}
