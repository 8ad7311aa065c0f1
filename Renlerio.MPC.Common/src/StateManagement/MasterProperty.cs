/*
 * Holds one configured property's data type, label, sequence number, optional validator and
 * display format, and turns raw values into display text. The static helpers build
 * PropertyFormatBase instances in three ways: from a JSON format descriptor, from a legacy
 * design-center mask, or from the price list table. The constructor and ResolveFormat both go
 * through setFormat, which keeps _formatInfo, _formatCulture, ClientFormatIndex and
 * HasRawTextFormat in step. ResolveFormat follows property-reference formats through the other
 * properties, which it gets from fnGetProperty, and replaces them with the concrete format found
 * at the end of the chain. ApplyFormat then picks the culture and branches on data type and format
 * category to produce the string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Common.DataAccess;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using FarPoint.CalcEngine;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Imaging;
using Renlerio.MPC.Common.Documents;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// A property definition shared by the user-level properties created from it through
    /// CreateUserProperty and CreatePriceProperty.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("MasterProperty: {ClientId} ({Id}) {DataType}")]
    public sealed class MasterProperty : MasterConfigObjectBase, IPropertyFormat
    {
        /// <summary>
        /// When this is null, TryValidate accepts every value.
        /// </summary>
        private readonly PropertyValidatorBase _validator;

        public const int ClientIdLength = 4;
        public const int SelectionQualifiedClientIdLength = 11;

        /// <summary>
        /// May be null, in which case ApplyFormat returns the value's plain ToString text; it is
        /// assigned only through setFormat.
        /// </summary>
        private PropertyFormatBase _formatInfo;

        /// <summary>
        /// Null when the format names no culture, so the static ApplyFormat falls back to the
        /// format's culture or the user's formatting culture.
        /// </summary>
        private CultureInfo _formatCulture;

        internal MasterProperty(string id, string clientId, PropertyDataType dataType, string label, PropertyFormatBase formatInfo, int seqNo, Func<PropertyFormatBase, int> fnGetClientFormatIndex, PropertyValidatorBase validator)
            : base(id, clientId)
        {
            DataType = dataType;
            Label = label;
            SeqNo = seqNo;
            _validator = validator;
            // setFormat calls fnGetClientFormatIndex even when formatInfo is null, so the callback
            // must accept null.
            setFormat(formatInfo, fnGetClientFormatIndex);

            // Price formatting is flagged here by id alone; ResolveFormat can also set the flag
            // when a reference chain passes through "Price".
            if (id.AreEqual("Price") || id.AreEqual("MPC.TotalPrice") || id.AreEqual("SavedPrice"))
                HasPriceFormat = true;
        }

        public PropertyDataType DataType { get; }
        public string Label { get; }
        public PropertyFormatBase InternalFormat { get { return _formatInfo; } }
        public bool HasFormat { get { return _formatInfo != null; } }
        public bool HasPriceFormat { get; private set; }
        public bool HasRawTextFormat { get; private set; }
        public bool HasValidator { get { return _validator != null; } }
        /// <summary>
        /// _formatInfo is dereferenced directly here, so callers should check HasFormat first.
        /// </summary>
        public string FormatString { get { return _formatInfo.FormatString ?? _formatInfo.DefaultFormatString; } }
        public CultureInfo FormattingCulture { get { return _formatCulture; } }

        public int SeqNo { get; }
        public int ClientFormatIndex { get; private set; }

        /// <summary>
        /// Builds an instance with default settings of the format class named by data type and
        /// category; Activator.CreateInstance throws if getFormatType finds no such class.
        /// </summary>
        public static PropertyFormatBase GetFormat(PropertyDataType dataType, string category)
        {
            var formatType = getFormatType(dataType, category);
            var formatInfo = (PropertyFormatBase)Activator.CreateInstance(formatType);
            return formatInfo;
        }

        /// <summary>
        /// A descriptor takes precedence; the design-center mask is used only when there is no
        /// descriptor or it yields null, and the result is null when both inputs are null.
        /// </summary>
        public static PropertyFormatBase GetFormat(PropertyDataType dataType, string designCenterFormat, string formatDescriptor, string formatCulture)
        {
            PropertyFormatBase formatInfo = null;
            if (formatDescriptor != null) {
                formatInfo = GetFormatFromDescriptor(dataType, formatDescriptor, formatCulture, true);
            }
            if (formatInfo == null && designCenterFormat != null) {
                formatInfo = resolveFromDCFormat(dataType, designCenterFormat);
                // The caller's culture replaces whatever culture the resolved format had,
                // including null.
                formatInfo.Culture = formatCulture;
            }
            return formatInfo;
        }

        /// <summary>
        /// Unlike GetFormat, this reads decimal places, separators and currency details out of the
        /// mask and clears the culture, so formatting uses the culture chosen at render time.
        /// </summary>
        public static PropertyFormatBase GetFormatWithResolution(PropertyDataType dataType, string designCenterFormat)
        {
            var formatInfo = designCenterFormat != null ? resolveFromDCFormat(dataType, designCenterFormat, true) : null;
            if (formatInfo != null)
                formatInfo.Culture = null;  
            return formatInfo;
        }

        private static Type getFormatType(PropertyDataType dataType, string category)
        {
            // For example, Number with category Money resolves
            // "Renlerio.MPC.Common.StateManagement.NumberMoneyPropertyFormat,
            // Renlerio.MPC.Common"; Type.GetType returns null when no such type exists.
            return Type.GetType("Renlerio.MPC.Common.StateManagement." + dataType.ToStringValue() + category + "PropertyFormat, Renlerio.MPC.Common");
        }

        /// <summary>
        /// Maps a legacy mask to a format class by checking the characters it contains; the checks
        /// run in a fixed order and the first match wins.
        /// </summary>
        private static PropertyFormatBase resolveFromDCFormat(PropertyDataType dataType, string designCenterFormat, bool resolveDetails = false)
        {
            PropertyFormatBase format = null;
            switch (dataType) {
                case PropertyDataType.Text:
                    if (!string.IsNullOrEmpty(designCenterFormat) && designCenterFormat.Contains("htmlelement", StringComparison.InvariantCultureIgnoreCase)) {
                        format = new TextHtmlElementPropertyFormat();
                    } else {
                        format = new TextGeneralPropertyFormat();
                    }
                    break;
                case PropertyDataType.Boolean:
                    format = new BooleanGeneralPropertyFormat(); // imports treat all boolean DC formats as general
                    break;
                case PropertyDataType.Number:
                default:
                    // VBScript/Esizer number masks cannot be reliably realized as they are relative/culture dependent
                    if (!string.IsNullOrEmpty(designCenterFormat)) {
                        // Date/time is tested first, so any mask containing one of these letters
                        // becomes a date format even if it also has '$' or '%'; for example
                        // "mm/dd/yyyy" becomes a date format, "$#,##0.00" a money format, "0.00%"
                        // a percentage and "#,##0" a plain number.
                        if (designCenterFormat.IsDateTimeFormat() || designCenterFormat.IndexOfAny(new[] { 'M', 'd', 'y', 'h', 'm', 's' }) >= 0)
                            format = new NumberDateTimePropertyFormat { FormatString = designCenterFormat };
                        else if (designCenterFormat.IndexOfAny(LegacyCurrencySymbols) >= 0)
                            format = new NumberMoneyPropertyFormat { FormatString = designCenterFormat };
                        else if (designCenterFormat.IndexOf('%') >= 0)
                            format = new NumberPercentagePropertyFormat { FormatString = designCenterFormat };
                        else if (designCenterFormat.IndexOf("?/?", StringComparison.InvariantCultureIgnoreCase) >= 0)
                            format = new NumberFractionPropertyFormat();
                        else if (designCenterFormat.IndexOfAny(new[] { '#', '0' }) >= 0) // special cases may be missed due to culture dependency
                            format = new NumberNumberPropertyFormat { FormatString = designCenterFormat };
                    }
                    // fallbacks:
                    if (format == null)
                        format = new NumberGeneralPropertyFormat();
                    // Each overload returns at once unless the format implements its interface,
                    // because the 'as' cast yields null; NumberGeneralPropertyFormat implements
                    // none of them, so the fallback gets no details.
                    if (resolveDetails) {
                        loadFormatData(format as IFloatingPointNumberFormat, designCenterFormat);
                        loadFormatData(format as IGeneralNumberFormat, designCenterFormat);
                        loadFormatData(format as IMoneyNumberFormat, designCenterFormat);
                    }
                    break;
            }
            // Formats created without a mask-derived string, such as fraction, text and boolean
            // formats, get their class default here.
            if (format.FormatString == null)
                format.FormatString = format.DefaultFormatString;
            return format;
        }

        private static void loadFormatData(IFloatingPointNumberFormat target, string designCenterFormat)
        {
            if (target == null)
                return;

            // The search for '.' starts just after the first comma, or at index 0 when there is no
            // comma, because IndexOf returns -1 and adding 1 gives 0.
            int startOfRequiredDecimalPlaces = designCenterFormat.IndexOf('.', designCenterFormat.IndexOf(',') + 1);
            int minDecimalPlaces, maxDecimalPlaces;
            if (-1 == startOfRequiredDecimalPlaces) {
                minDecimalPlaces = 0;
                maxDecimalPlaces = 0;
            } else {
                // Required places are the run of '0' after the point, and the maximum also counts
                // '#'; for "#,##0.00#" the point is at 5, so min is 2 and max and Precision are 3.
                minDecimalPlaces = designCenterFormat.Skip(startOfRequiredDecimalPlaces + 1).TakeWhile(c => c == '0').Count();
                maxDecimalPlaces = designCenterFormat.Skip(startOfRequiredDecimalPlaces + 1).TakeWhile(c => c == '0' || c == '#').Count();
            }

            target.MinDecimalPlaces = minDecimalPlaces;
            target.MaxDecimalPlaces = maxDecimalPlaces;
            target.Precision = maxDecimalPlaces;
        }

        private static void loadFormatData(IGeneralNumberFormat target, string designCenterFormat)
        {
            if (target == null)
                return;
            // Only a comma after the first character counts as a thousands separator; a comma at
            // index 0 does not.
            bool thousandsSeparator = designCenterFormat.IndexOf(',') > 0;
            target.ThousandsSeparator = thousandsSeparator;
        }

        private static void loadFormatData(IMoneyNumberFormat target, string designCenterFormat)
        {
            if (target == null)
                return;

            // Money formats are only chosen when the mask contains one of the symbols, so
            // indexOfSymbol is valid here.
            int indexOfSymbol = designCenterFormat.IndexOfAny(LegacyCurrencySymbols);
            int indexOfNegativeSection = designCenterFormat.IndexOf(";(", StringComparison.InvariantCultureIgnoreCase);
            // For "$ #,##0.00;($ #,##0.00)" the ";(" section is followed by ')', so negatives go
            // in parentheses; the space after '$' sets PaddingSpace.
            bool isNegativeInParentheses = indexOfNegativeSection != -1 && designCenterFormat.IndexOf(')', indexOfNegativeSection + 2) > 0;

            target.Symbol = designCenterFormat[indexOfSymbol].ToString(CultureInfo.InvariantCulture);
            target.PaddingSpace = designCenterFormat.Length > indexOfSymbol + 1 && designCenterFormat[indexOfSymbol + 1] == ' ';
            target.NegativeInParentheses = isNegativeInParentheses;
        }

        /// <summary>
        /// Used both to classify a mask as money and to read the symbol out of it.
        /// </summary>
        private static readonly char[] LegacyCurrencySymbols = { '$', '€', '£' };

        /// <summary>
        /// When the requested price list is the one the current engine is using, the engine's
        /// format is reused; otherwise the stored descriptor is read, and the result is null when
        /// there is no row or the column is null.
        /// </summary>
        public static PropertyFormatBase ResolvePriceListFormat(PriceListFormatInfo plFormatInfo)
        {
            PropertyFormatBase formatInfo = null;
            var engine = UserState.Util.GetEngine();
            if (engine != null && isCurrentPriceList(plFormatInfo, engine)) {
                formatInfo = engine.PriceFormat;
            } else {
                string priceListFormatCommand = $"SELECT FormatDescriptor FROM CT_PriceListMaster WHERE PublishSetID = {plFormatInfo.PublishSetId} AND PriceListID = {plFormatInfo.PriceListId}";
                using (DataCommand dataCommand = new DataCommand(priceListFormatCommand)) {
                    using (var reader = Data.GetDataReader(dataCommand)) {
                        if (reader.Read() && !reader.IsDBNull(0)) {
                            formatInfo = GetFormatFromDescriptor(PropertyDataType.Number, reader.GetString(0), null, true);
                        }
                    }
                }
            }
            return formatInfo;
        }

        /// <summary>
        /// The descriptor is a JSON envelope with category, culture and data, where data is itself
        /// the JSON of the concrete format class; an empty data string yields that class with
        /// default settings.
        /// </summary>
        public static PropertyFormatBase GetFormatFromDescriptor(PropertyDataType dataType, string formatDescriptor, string formatCulture, bool throwOnError)
        {
            PropertyFormatBase formatInfo;
            var format = deserializeFormatDescriptor<PropertyFormatDescriptor>(formatDescriptor);
            var formatType = getFormatType(dataType, format.Category);
            if (null == formatType) {
                string errorMessage = $"No format converter can convert {dataType} property value to {format.Category}.";
                // With throwOnError false an unknown category is logged and null is returned
                // instead of throwing.
                if (throwOnError)
                    throw new System.Exception(errorMessage);
                Log.WriteError(errorMessage);
                formatInfo = null;
            }
            else {
                formatInfo = string.IsNullOrEmpty(format.Data) ? (PropertyFormatBase)Activator.CreateInstance(formatType) : (PropertyFormatBase)deserializeFormatDescriptor(format.Data, formatType);
                // A non-empty caller culture overrides the culture stored in the descriptor.
                formatInfo.Culture = string.IsNullOrEmpty(formatCulture) ? format.Culture : formatCulture;
            }
            return formatInfo;
        }

        /// <summary>
        /// Any failure of the plain JSON reader triggers a retry with the data-contract reader; if
        /// that also fails, its exception reaches the caller.
        /// </summary>
        private static T deserializeFormatDescriptor<T>(string data)
        {
            T descriptorFromJson;
            try {
                descriptorFromJson = Serializer.FromJsonString<T>(data);
            }
            catch (Exception) {
                descriptorFromJson = Serializer.FromJsonStringWithDataContract<T>(data);
            }
            return descriptorFromJson;
        }

        private static object deserializeFormatDescriptor(string data, Type type)
        {
            object descriptorFromJson;
            try {
                descriptorFromJson = Serializer.FromJsonString(data, type);
            }
            catch (Exception) {
                descriptorFromJson = Serializer.FromJsonStringWithDataContract(data, type);
            }
            return descriptorFromJson;
        }

        private static bool isCurrentPriceList(PriceListFormatInfo plFormatInfo, CompatEngine engine)
        {
            return engine.PublishSetId == plFormatInfo.PublishSetId && engine.PriceListId == plFormatInfo.PriceListId;
        }
        /// <summary>
        /// Without a validator every value is valid and errorMessage is null.
        /// </summary>
        public bool TryValidate(string propertyValue, out string errorMessage)
        {
            if (!HasValidator)
            {
                errorMessage = default;
                return true;
            }

            return _validator.TryValidate(propertyValue, out errorMessage);
        }

        /// <summary>
        /// An explicit format overrides this property's own format, but the culture is still this
        /// property's; if formatting throws, the error is logged and the value's plain text, or an
        /// empty string for null, is returned.
        /// </summary>
        public string ApplyFormat<T>(T value, PropertyFormatBase format = null, PropertyRenderContext renderContext = null)
        {
            try
            {
                return ApplyFormat(value, format ?? _formatInfo, FormattingCulture, DataType, renderContext);
            }
            catch (Exception ex) {
                Log.WriteException(ex, $"Error applying format to property value.\r\nValue:  {value}\r\nFormat: {format?.FormatString ?? format?.DefaultFormatString ?? "NULL"}\r\nID:     {Id}");
                return (object)value == null ? string.Empty : value.ToString();
            }
        }

        /// <summary>
        /// Returns an empty string for null or DBNull, the plain text when there is no format or
        /// the value is a calculation error, and otherwise formats by data type and category.
        /// </summary>
        public static string ApplyFormat<T>(T value, PropertyFormatBase format, CultureInfo formattingCulture, PropertyDataType dataType, PropertyRenderContext renderContext = null)
        {
            if ((object)value == null || (object)value is System.DBNull)
                return string.Empty;

            var strValue = value.ToString();

            if (format == null || (object)value is PropSheetCalcError || (object)value is CalcError)
                return strValue;

            // Spreadsheet error strings are passed through unchanged, since converting them to
            // numbers or dates would throw.
            if ((object)value is string) {
                switch (strValue) {
                    case "NaN":
                    case "#DIV/0!":
                    case "#NAME?":
                    case "#N/A":
                    case "#NULL!":
                    case "#NUM!":
                    case "#REF!":
                    case "#VALUE!":
                        return strValue;
                }
            }

            string formatString = format.FormatString ?? format.DefaultFormatString;

            // Culture order: the explicit culture, then a new culture from the format's own
            // culture name, then the user's property formatting culture.
            var culture = formattingCulture;
            if (formattingCulture == null)
                culture = !string.IsNullOrEmpty(format?.Culture) ? new System.Globalization.CultureInfo(format.Culture) : UserState.Util.GetPropertyFormattingCulture();

            // These three format strings are handled by name before the category is looked at, for
            // any data type, using the culture's short date and time patterns.
            switch (formatString) {
                case "DateTime":
                    var cdt1 = Convert.ToDateTime(value).WithCulture(culture);
                    return cdt1.ToString(culture.DateTimeFormat.ShortDatePattern + " " + culture.DateTimeFormat.ShortTimePattern);
                case "DateOnly":
                    var cdt2 = Convert.ToDateTime(value).WithCulture(culture);
                    return cdt2.ToString(culture.DateTimeFormat.ShortDatePattern);
                case "TimeOnly":
                    var cdt3 = Convert.ToDateTime(value).WithCulture(culture);
                    return cdt3.ToString(culture.DateTimeFormat.ShortTimePattern);
            }

            if (dataType == PropertyDataType.Number) {
                // An unrecognized category is treated as General.
                var category = format.Category.ToEnumValue(NamedNumberFormat.General);
                switch (category) {
                    case NamedNumberFormat.DateTime:
                        var cdt = Convert.ToDateTime(value).WithCulture(culture);
                        return cdt.ToString(formatString);
                    case NamedNumberFormat.Money:
                        var moneyFormatString = "{0:" + formatString + "}";
                        var mvf = format as IMidpointRounding;
                        // The value is rounded with the format's own midpoint mode before
                        // string.Format, so the final string reflects that mode; money uses
                        // decimal, so no cap on decimal places is applied here.
                        var mvr = Math.Round(Convert.ToDecimal(value), mvf.GetRoundingDecimalPlaces(null), mvf.Rounding);
                        return string.Format(culture, moneyFormatString, mvr);
                    case NamedNumberFormat.Fraction:
                        NumberFractionPropertyFormat fractionFormat = format as NumberFractionPropertyFormat;
                        return NumberFormatter.FormatFraction(
                            Convert.ToDouble(value),
                            fractionFormat.Mode.ToEnumValue(FractionFormatMode.Auto),
                            fractionFormat.Arg,
                            fractionFormat.Notation.ToEnumValue(ImproperFractionNotation.Mixed),
                            fractionFormat.Reduce);
                    case NamedNumberFormat.TelephoneNumber:
                        NumberTelephoneNumberPropertyFormat telephoneFormat = format as NumberTelephoneNumberPropertyFormat;
                        // The number is written as invariant digits and then laid out as a phone
                        // number with alphabetic characters not allowed.
                        return Convert.ToInt64(value).ToString(System.Globalization.CultureInfo.InvariantCulture).FormatPhoneNumber(false, telephoneFormat.Separator);
                    case NamedNumberFormat.Percentage:
                        var percentFormatString = "{0:" + formatString + "}";
                        var fpf = format as NumberPercentagePropertyFormat;
                        // The percentage format may return a different culture, which is then used
                        // both for the rounding places and for the output.
                        culture = fpf.UpdateCultureInfo(culture);
                        // Math.Round on a double accepts at most 15 decimal places, hence the cap.
                        var p = Math.Round(Convert.ToDouble(value), Math.Min(fpf.GetRoundingDecimalPlaces(culture), 15), fpf.Rounding);
                        return string.Format(culture, percentFormatString, p);
                    case NamedNumberFormat.Number:
                    case NamedNumberFormat.WholeNumber:
                    case NamedNumberFormat.Custom:
                        var numberFormatString = "{0:" + formatString + "}";
                        var nvf = format as IMidpointRounding;
                        // With MaxDecimalPlaces 0, a value of 2.5 rounds to 2 under ToEven but to
                        // 3 under AwayFromZero, which is why rounding is done here and not left to
                        // the format string.
                        var nvr = Math.Round(Convert.ToDouble(value), Math.Min(nvf.GetRoundingDecimalPlaces(culture), 15), nvf.Rounding);
                        return string.Format(culture, numberFormatString, nvr);
                    case NamedNumberFormat.General:
                    default:
                        var generalFormatString = "{0:" + formatString + "}";
                        return string.Format(culture, generalFormatString, Convert.ToDouble(value));
                }
            } else if (dataType == PropertyDataType.Text) {
                var category = format.Category.ToEnumValue(NamedTextFormat.General);
                switch (category) {
                    case NamedTextFormat.TelephoneNumber:
                        TextTelephoneNumberPropertyFormat telephoneFormat = format as TextTelephoneNumberPropertyFormat;
                        return strValue.FormatPhoneNumber(telephoneFormat.AllowAlpha, telephoneFormat.Separator);
                    case NamedTextFormat.HtmlElement:
                        TextHtmlElementPropertyFormat htmlFormat = format as TextHtmlElementPropertyFormat;
                        return strValue.FormatHtmlElement(htmlFormat.TagName, htmlFormat.Attributes, false);
                    case NamedTextFormat.CompositeImage:
                        // The format may be replaced by one specific to this value; only its first
                        // composition query is used.
                        var format2 = ((TextCompositeImagePropertyFormat)format).GetValueOverriddenFormat(strValue);
                        var compositionQuery = format2.Query.CompositionQueries.FirstOrDefault();
                        if (compositionQuery != null) {
                            // The query's category, option and selection ids are set from the
                            // render context, or cleared when there is none, before the query is
                            // written into the URL.
                            if (renderContext != null) {
                                compositionQuery.CategoryId = renderContext.CategoryId;
                                compositionQuery.OptionId = renderContext.OptionId;
                                compositionQuery.SelectionId = renderContext.SelectionId;
                            }
                            else {
                                compositionQuery.CategoryId = null;
                                compositionQuery.OptionId = null;
                                compositionQuery.SelectionId = null;
                            }
                            // The current tick count is appended so that each generated URL is
                            // distinct.
                            var compositionImageUrl = WebPath.GetPath(WebPathEntry.ConfigHandlersFolder, $"Imaging.ashx?{format2.Query}&t{DateTime.Now.Ticks}");
                            return compositionImageUrl.FormatCompositeImage(strValue, compositionQuery.CompositionName, format2.Style);
                        }
                        // Without a composition query the value is returned as plain text.
                        return strValue;
                    case NamedTextFormat.Custom:
                        TextCustomPropertyFormat textCustomPropertyFormat = format as TextCustomPropertyFormat;
                        // Only "Upper" and "Lower" change the text, using the resolved culture;
                        // any other case setting leaves it unchanged.
                        switch (textCustomPropertyFormat.Case)
                        {
                            case "Upper":
                                return strValue.ToUpper(culture);
                            case "Lower":
                                return strValue.ToLower(culture);
                        }
                        return strValue;
                    case NamedTextFormat.General:
                    default:
                        return strValue;
                }
            } else if (PropertyDataType.Boolean == dataType) {
                // The cast requires a boolean format; the displayed text is the format's TrueValue
                // or FalseValue.
                var boolValue = Convert.ToBoolean(value) ? ((BooleanPropertyFormatBase)format).TrueValue : ((BooleanPropertyFormatBase)format).FalseValue;
                var category = format.Category.ToEnumValue(NamedBooleanFormat.General);
                switch (category) {
                    case NamedBooleanFormat.Graphical:
                        // The graphical form names the image after that display text and uses the
                        // raw value as its alt text.
                        return string.Format("<img src='{0}/{1}.png' alt='{2}' />", WebPath.GetPath(WebPathEntry.ConfigImagesFolder), boolValue, value);
                    case NamedBooleanFormat.General:
                    case NamedBooleanFormat.Custom:
                    default:
                        return boolValue;
                }
            }

            // Data types other than Number, Text and Boolean are returned unformatted.
            return strValue;
        }

        public string ApplyFormat<T>(T value, out bool isHtmlFormat)
        {
            // False when the property has no format.
            isHtmlFormat = _formatInfo != null && _formatInfo.IsHtmlFormat;
            return ApplyFormat(value);
        }

        public class PropertyValidator
        {
            public string ValidationID { get; set; }

            public string RegexPattern { get; set; }

            public System.Text.RegularExpressions.RegexOptions RegexOptions { get; set; }

            public int Severity { get; set; }

            public string Message { get; set; }
        }

        internal UserProperty CreateUserProperty(MasterCategoryProperty categoryProperty, int row, IPropSheetCalc fps)
        {
            return new UserProperty(this, categoryProperty, row, fps);
        }

        internal PriceUserProperty CreatePriceProperty(MasterCategoryProperty categoryProperty, int row, IPropSheetCalc fps, PropertyFormatBase formatInfo, Func<PropertyFormatBase, int> fnGetClientFormatIndex)
        {
            return new PriceUserProperty(this, categoryProperty, row, fps, formatInfo, fnGetClientFormatIndex);
        }

        /// <summary>
        /// Assigns the format, asks the caller for the format's client index, and takes the culture
        /// and raw-text flag from the format when there is one.
        /// </summary>
        private void setFormat(PropertyFormatBase formatInfo, Func<PropertyFormatBase, int> fnGetClientFormatIndex)
        {
            _formatInfo = formatInfo;
            ClientFormatIndex = fnGetClientFormatIndex.Invoke(formatInfo);
            if (_formatInfo != null) {
                // Constructing a CultureInfo from an unknown culture name throws.
                _formatCulture = !string.IsNullOrEmpty(_formatInfo.Culture) ? new System.Globalization.CultureInfo(_formatInfo.Culture) : null;
                HasRawTextFormat = _formatInfo.EmitRawText;
            }
        }

        /// <summary>
        /// Follows reference formats until it reaches a concrete format; for example, if A refers
        /// to B and B refers to Price, A takes Price's format and HasPriceFormat becomes true.
        /// </summary>
        internal void ResolveFormat(Func<string, MasterProperty> fnGetProperty, Func<PropertyFormatBase, int> fnGetClientFormatIndex)
        {
            var formatInfo = _formatInfo;
            var ripf = formatInfo as IPropertyReferenceFormat;
            var referenceChain = Id;
            var visitedIds = new HashSet<string> { Id };
            while (ripf != null) {
                var referencedProperty = fnGetProperty(ripf.PropRef);
                if (referencedProperty != null) {
                    referenceChain = referenceChain + " -> " + referencedProperty.Id;
                    // A chain that returns to this or any already visited property drops the
                    // format entirely instead of looping forever.
                    if (!visitedIds.Add(referencedProperty.Id)) {
                        string errorMsg = "Property " + Id + " has a PropertyReference format that refers to itself either directly or indirectly. This is invalid. No formatting will be applied. Reference Chain: " + referenceChain;
                        Log.WriteWarning(errorMsg);
                        setFormat(null, fnGetClientFormatIndex);
                        return;
                    }
                    // Only a referenced property whose id is exactly "Price" sets the flag.
                    if (referencedProperty.Id == "Price")
                        HasPriceFormat = true;
                    formatInfo = referencedProperty.InternalFormat;
                    ripf = formatInfo as IPropertyReferenceFormat;
                } else {
                    // A reference to a property that cannot be found stops the walk with ripf
                    // still set.
                    break;
                }
            }
            // A chain that ends at an unknown property leaves ripf non-null, so the property ends
            // up with no format rather than with a reference format.
            setFormat(ripf == null ? formatInfo : null, fnGetClientFormatIndex);
        }
    }
}
