/*
 * Holds an upload definition: which spreadsheet columns map to which category properties, where
 * the header row sits, how row reading stops, how many options may be created and which option id
 * to fall back on. It round-trips to XML through two private nested classes that share one set of
 * element and attribute names: ToXml builds a webUploadDef document, and FromXml parses one back
 * and returns null for blank input. The nested Validator checks the definition against category
 * data it gets from handlers of its Need_ events. It reports accepted mappings, errors and
 * warnings through further events. Validate runs the option-id check first and the property
 * mapping pass only if that check succeeds.
 */
using Renlerio.Core.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Renlerio.MPC.Common.WebUpload
{
    /// <summary>
    /// Represents a definition of a method to import a Specification (CPQ Txn Line Item).
    /// For example, an "upload definition" could specify that the data contained in an Excel file should be used
    /// to specify the line item (through the OptionId), as well to set the properties of the line item.
    /// </summary>
    public sealed class UploadDefinition
    {
        /// <summary>
        /// Used for new instances, and by the reader when the XML has no maxOptionCount element or
        /// only whitespace in it.
        /// </summary>
        public const int DefaultMaxOptionCount = 200;

        #region Ctrs

        public UploadDefinition()
        {
        }
        #endregion

        #region Main "Logical" Property Attributes

        /// <summary>
        /// When read from XML, a missing or blank rowStopCondition element yields
        /// RowStopCondition.None.
        /// </summary>
        public RowStopCondition RowStopCondition { get; set; }
        /// <summary>
        /// FromXml can set this to 0: int.TryParse writes 0 on failure, so stored text such as
        /// "abc" gives 0 rather than 200.
        /// </summary>
        public int MaxOptionCount { get; set; } = DefaultMaxOptionCount;

        /// <summary>
        /// Name of worksheet that contains data (below headers) that needs to be imported.
        /// </summary>
        public string SourceSheetName { get; set; }

        /// <summary>
        /// Specify the range of cells that contains the column names in the Excel worksheet containing data that should be imported.
        /// </summary>
        public CellRangeInfo SourceHeaderRange { get; set; }

        /// <summary>
        /// Specify the list of columns in the Excel worksheet containing data that should be imported along with the property
        /// that each column should be mapped against.
        /// </summary>
        public List<ColumnDefinitionInfo> ColumnDefinitions { get; set; }

        /// <summary>
        /// Specifies a default option that should be used if an option identification could not be determined.
        /// </summary>
        public string DefaultOptionId { get; set; }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Returns the first Action column, or null when there is none; later action columns are
        /// ignored. Like the two methods below, it throws if ColumnDefinitions is null, since LINQ
        /// rejects a null source.
        /// </summary>
        public ColumnDefinitionInfo GetActionColumn()
        {
            return ColumnDefinitions.FirstOrDefault(c => c.Type == ColumnDefinitionType.Action);
        }

        /// <summary>
        /// Filters lazily and keeps list order, which matters because validatePropertyMappings
        /// numbers the mappings by their position in this sequence.
        /// </summary>
        public IEnumerable<ColumnDefinitionInfo> GetPropertyColumns()
        {
            return ColumnDefinitions.Where(c => c.Type == ColumnDefinitionType.Property);
        }

        /// <summary>
        /// Finds the first property column whose target is OptionID or SalesCode. The null check
        /// removes unmapped columns before IsOptionIdProp sees the id.
        /// </summary>
        public ColumnDefinitionInfo GetOptionIdColumn()
        {
            return ColumnDefinitions.FirstOrDefault(c => c.Type == ColumnDefinitionType.Property && c.TargetPropertyId != null && IsOptionIdProp(c.TargetPropertyId));
        }
        #endregion

        #region XML data representation

        /// <summary>
        /// Serializes the current property values into a webUploadDef XML string; the writer skips
        /// sections that have no data.
        /// </summary>
        public string ToXml()
        {
            ImportDefinitionXmlWriter writer = new ImportDefinitionXmlWriter(this);
            return writer.ToXml();
        }

        /// <summary>
        /// Null, empty or whitespace input returns null instead of throwing, while malformed XML
        /// surfaces the exception from XDocument.Parse.
        /// </summary>
        public static UploadDefinition FromXml(string xml)
        {
            ImportDefinitionXmlReader reader = new ImportDefinitionXmlReader(xml);
            return reader.FromXml();
        }
        #endregion

        #region Properties
        /// <summary>
        /// True when there is no default option and no column definitions. Sheet name, header
        /// range, row stop condition and MaxOptionCount are not considered.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(DefaultOptionId) && (ColumnDefinitions == null || ColumnDefinitions.Count == 0);
            }
        } 
        #endregion

        #region Static Methods

        /// <summary>
        /// Source types whose properties can take a value from an uploaded column. The string
        /// comparison is exact and case-sensitive, so "input" is rejected.
        /// </summary>
        public static bool IsAllowedPropSourceType(string sourceType)
        {
            return (sourceType == "Input" || sourceType == "Range" || sourceType == "List");
        }

        /// <summary>
        /// Property ids that identify the option itself rather than one of its properties.
        /// </summary>
        public static bool IsOptionIdProp(string propId)
        {
            return (propId.AreEqual("OptionID") || propId.AreEqual("SalesCode"));
        }
        #endregion

        #region Validator

        /// <summary>
        /// Each call returns a new Validator, and its event handlers must be attached before
        /// Validate is called.
        /// </summary>
        public Validator GetValidator()
        {
            return new Validator(this);
        }

        /// <summary>
        /// Checks an UploadDefinition against category data supplied by handlers of its Need_
        /// events. It reports each accepted column mapping, error or warning through events rather
        /// than through return values.
        /// </summary>
        public sealed class Validator
        {
            readonly UploadDefinition _uploadDef;

            #region Ctrs
            public Validator(UploadDefinition uploadDef)
            {
                _uploadDef = uploadDef;
            }
            #endregion

            #region Validate Method
            /// <summary>
            /// Returns false only when the option-id check fails. The mapping pass always returns
            /// true, so warnings never make validation fail. Mapping events fire only after the
            /// option-id check has passed.
            /// </summary>
            public bool Validate()
            {
                bool isSuccess = true;

                isSuccess = validateOptionIdentification();

                if (isSuccess)
                    isSuccess = validatePropertyMappings();

                return isSuccess;
            }

            private bool validateOptionIdentification()
            {
                bool isSuccess = true;

                // The option id column is required only when DefaultOptionId is null and either
                // the category is multi-option or some model has several options. Only null counts
                // as missing, so an empty string skips the check. Because of short-circuiting, a
                // non-null default raises no Need_ event, and Need_AnyModelHasMultipleOptions is
                // raised only when the category is not multi-option.
                bool optionIdMustBeProvided = (_uploadDef.DefaultOptionId == null) && (raiseNeed_CategoryIsMultiOption() || raiseNeed_AnyModelHasMultipleOptions());

                if (optionIdMustBeProvided)
                {
                    ColumnDefinitionInfo optionIdColumn = _uploadDef.GetOptionIdColumn();
                    if (optionIdColumn == null)
                    {
                        raiseError_OptionIdRequiredButMissing();
                        isSuccess = false;
                    }
                }

                return isSuccess;
            }

            /// <summary>
            /// Walks the property columns in order and, for each one, either raises a warning or
            /// emits one ColumnToPropertyMappingDef. mappingIndex counts every property column,
            /// including those that yield only a warning. With columns A (no target), B and C, the
            /// emitted mappings carry indexes 1 and 2.
            /// </summary>
            private bool validatePropertyMappings()
            {
                int mappingIndex = 0;

                foreach (ColumnDefinitionInfo propColDef in _uploadDef.GetPropertyColumns())
                {
                    // A property column with no target is reported and produces no mapping, but it
                    // still uses up an index.
                    if (propColDef.TargetPropertyId == null)
                    {
                        raiseWarning_ColumnNotMappedToProperty(propColDef.SourceColumn);
                    }
                    else
                    {
                        bool isSkippedButShownInList = false;

                        string targetPropId = propColDef.TargetPropertyId;
                        // Asks handlers whether the target exists in the category, whether it is
                        // an option id property and what its source type is. The out values stay
                        // false and null when the property is not found.
                        bool isPropFound = raiseNeed_CatPropInfo(
                            targetPropId,
                            out bool isOptionId, 
                            out string propSourceType);

                        // A found property always produces a mapping, even with a disallowed
                        // source type; in that case the warning is raised first and
                        // SkippedButShown is set. TargetProperty comes from the separate
                        // Need_CatProp event and is null when that event has no handler.
                        if (isPropFound)
                        {
                            // Option id properties are accepted whatever their source type; all
                            // other properties need Input, Range or List.
                            if (isOptionId || IsAllowedPropSourceType(propSourceType))
                            {
                                // Proceed to emit the mapping def
                            }
                            else
                            {
                                // Raise warning in event that attribute's source type doesn't support a Form Control value
                                raiseWarning_DisallowedPropSourceType(targetPropId, propColDef, propSourceType);

                                // Indicate that while this property will be "shown" in Excel at runtime, the option uploader engine will
                                // simply skip its assignment.
                                isSkippedButShownInList = true;
                            }

                            // Emit the Column to Prop mapping def
                            raiseEmit_PropertyMappingDef(new ColumnToPropertyMappingDef
                            {
                                MappingIndex = mappingIndex,
                                SourceColumnDef = propColDef,
                                TargetProperty = raiseNeed_CatProp(targetPropId),
                                SkippedButShown = isSkippedButShownInList
                            });
                        }
                        else
                        {
                            // Raise a warning to indicate that the specified property from the upload def was not found in the current category
                            raiseWarning_PropertyNotFoundInCategory(targetPropId, propColDef.SourceColumn);
                        }
                    }

                    // Incremented after every column, including those not found, so MappingIndex
                    // equals the column's position among the property columns.
                    mappingIndex++;
                }

                return true;
            }
            #endregion

            #region Events

            #region Needs

            /// <summary>
            /// Must have a handler whenever it is raised. The handler sets the flag on the args,
            /// and an unset flag reads as false.
            /// </summary>
            public event EventHandler<Need_AnyModelHasMultipleOptionsEventArgs> Need_AnyModelHasMultipleOptions;

            public sealed class Need_AnyModelHasMultipleOptionsEventArgs : EventArgs
            {
                public bool Need_AnyModelHasMultipleOptions { get; set; }
            }
            /// <summary>
            /// Throws InvalidOperationException when no handler is attached. With several handlers,
            /// all of them run on the same args object, so the last one to set the flag decides.
            /// </summary>
            private bool raiseNeed_AnyModelHasMultipleOptions()
            {
                EventHandler<Need_AnyModelHasMultipleOptionsEventArgs> evt = Need_AnyModelHasMultipleOptions;
                if (evt == null)
                    throw new InvalidOperationException("Event Need_AnyModelHasMultipleOptions must be handled.");

                Need_AnyModelHasMultipleOptionsEventArgs eventArgs = new Need_AnyModelHasMultipleOptionsEventArgs();
                evt(this, eventArgs);

                return eventArgs.Need_AnyModelHasMultipleOptions;
            }


            /// <summary>
            /// Handlers set Need_IsMultiOption; leaving it unset means the category is treated as
            /// not multi-option.
            /// </summary>
            public event EventHandler<Need_CategoryIsMultiOptionEventArgs> Need_CategoryIsMultiOption;
            public sealed class Need_CategoryIsMultiOptionEventArgs : EventArgs
            {
                public bool Need_IsMultiOption { get; set; }
            }

            /// <summary>
            /// Throws InvalidOperationException when no handler is attached, because the option-id
            /// rule cannot be decided without the answer.
            /// </summary>
            private bool raiseNeed_CategoryIsMultiOption()
            {
                EventHandler<Need_CategoryIsMultiOptionEventArgs> evt = Need_CategoryIsMultiOption;
                if (evt == null)
                    throw new InvalidOperationException("Event Need_CategoryIsMultiOption must be handled.");

                Need_CategoryIsMultiOptionEventArgs eventArgs = new Need_CategoryIsMultiOptionEventArgs();
                evt(this, eventArgs);

                return eventArgs.Need_IsMultiOption;
            }

            /// <summary>
            /// Handlers receive TargetPropId and fill in whether the property was found, whether it
            /// is an option id and what its source type is.
            /// </summary>
            public event EventHandler<Need_CatPropInfoEventArgs> Need_CatPropInfo;
            public sealed class Need_CatPropInfoEventArgs : EventArgs
            {
                public string TargetPropId { get; set; }

                public bool Need_IsCatPropFound { get; set; }
                public bool Need_IsOptionId { get; set; }
                public string Need_SourceType { get; set; }
            }
            /// <summary>
            /// The out values are reset before raising. The handler's IsOptionId and SourceType are
            /// copied only when Need_IsCatPropFound is true, so values filled in for a missing
            /// property have no effect.
            /// </summary>
            private bool raiseNeed_CatPropInfo(string targetPropId, out bool isOptionId, out string sourceType)
            {
                EventHandler<Need_CatPropInfoEventArgs> evt = Need_CatPropInfo;
                if (evt == null)
                    throw new InvalidOperationException("Event Need_CatPropInfo must be handled.");


                isOptionId = false;
                sourceType = null;

                Need_CatPropInfoEventArgs eventArgs = new Need_CatPropInfoEventArgs { TargetPropId = targetPropId };
                evt(this, eventArgs);
                bool isPropFound = eventArgs.Need_IsCatPropFound;

                if (isPropFound)
                {
                    isOptionId = eventArgs.Need_IsOptionId;
                    sourceType = eventArgs.Need_SourceType;
                }

                return isPropFound;
            }


            /// <summary>
            /// Optional, unlike the other Need_ events: with no handler attached, the mapping's
            /// TargetProperty is null.
            /// </summary>
            public event EventHandler<Need_CatPropEventArgs> Need_CatProp;
            public sealed class Need_CatPropEventArgs : EventArgs
            {
                public string TargetPropId { get; set; }
                public TargetCatPropInfo Need_CatProp { get; set; }
            }
            private TargetCatPropInfo raiseNeed_CatProp(string targetPropId)
            {
                var evt = Need_CatProp;
                if (evt != null)
                {
                    Need_CatPropEventArgs eventArgs = new Need_CatPropEventArgs { TargetPropId = targetPropId };
                    evt(this, eventArgs);
                    return eventArgs.Need_CatProp;
                }
                else
                {
                    return null;
                }
            }

            #endregion

            #region Emit_PropDef

            /// <summary>
            /// Raised once for each property column whose target is found in the category, in
            /// column order.
            /// </summary>
            public event EventHandler<Emit_PropertyMappingDefEventArgs> Emit_PropertyMappingDef;
            public sealed class Emit_PropertyMappingDefEventArgs : EventArgs
            {
                public ColumnToPropertyMappingDef MappingDef { get; set; }
            }
            /// <summary>
            /// With no handler, the mappings are dropped and validation still succeeds.
            /// </summary>
            private void raiseEmit_PropertyMappingDef(ColumnToPropertyMappingDef mappingDef)
            {
                Emit_PropertyMappingDef?.Invoke(this, new Emit_PropertyMappingDefEventArgs { MappingDef = mappingDef });
            }

            #endregion

            #region Error/Warning

            /// <summary>
            /// Raised at most once per Validate call. After it fires, Validate returns false and
            /// raises no mapping or warning events.
            /// </summary>
            public event EventHandler Error_OptionIdRequiredButMissing;
            private void raiseError_OptionIdRequiredButMissing()
            {
                Error_OptionIdRequiredButMissing?.Invoke(this, EventArgs.Empty);
            }

            /// <summary>
            /// Raised for a property column that has no target property id.
            /// </summary>
            public event EventHandler<Warning_ColumnNotMappedToPropertyEventArgs> Warning_ColumnNotMappedToProperty;
            public sealed class Warning_ColumnNotMappedToPropertyEventArgs : EventArgs
            {
                public string SourceColumnName { get; set; }
            }
            private void raiseWarning_ColumnNotMappedToProperty(string sourceColumnName)
            {
                Warning_ColumnNotMappedToProperty?.Invoke(this, new Warning_ColumnNotMappedToPropertyEventArgs
                {
                    SourceColumnName = sourceColumnName
                });
            }

            /// <summary>
            /// Raised for a found property that is not an option id and whose source type is not
            /// Input, Range or List. The mapping is still emitted, with SkippedButShown set.
            /// </summary>
            public event EventHandler<Warning_DisallowedPropSourceTypeEventArgs> Warning_DisallowedPropSourceType;
            public sealed class Warning_DisallowedPropSourceTypeEventArgs : EventArgs
            {
                public string TargetPropId { get; set; }
                public ColumnDefinitionInfo SourceColumnDef { get; set; }
                public string SourceColumnType { get; set; }
            }
            private void raiseWarning_DisallowedPropSourceType(string targetPropId, ColumnDefinitionInfo sourceColumnDef, string sourceColumnType)
            {
                Warning_DisallowedPropSourceType?.Invoke(this, new Warning_DisallowedPropSourceTypeEventArgs
                {
                    TargetPropId = targetPropId,
                    SourceColumnDef = sourceColumnDef,
                    SourceColumnType = sourceColumnType
                });
            }


            /// <summary>
            /// Raised when the Need_CatPropInfo handler reports the target missing; no mapping is
            /// emitted for that column.
            /// </summary>
            public event EventHandler<Warning_PropertyNotFoundInCategoryEventArgs> Warning_PropertyNotFoundInCategory;
            public sealed class Warning_PropertyNotFoundInCategoryEventArgs : EventArgs
            {
                public string TargetPropId  { get; set; }
                public string SourceColumnName { get; set; }
            }
            private void raiseWarning_PropertyNotFoundInCategory(string targetPropId, string sourceColumnName)
            {
                Warning_PropertyNotFoundInCategory?.Invoke(this, new Warning_PropertyNotFoundInCategoryEventArgs
                {
                    TargetPropId = targetPropId,
                    SourceColumnName = sourceColumnName
                });
            } 
            #endregion

            #endregion
        }
        #endregion

        #region Private  XML Reader / Writer Classes

        /// <summary>
        /// Holds the element and attribute names shared by the writer and the reader, so both sides
        /// use the same schema.
        /// </summary>
        private abstract class ImportDefinitionXmlBase
        {
            protected ImportDefinitionXmlBase()
            {
            }


            protected static readonly XName ElemName_webUploadDef = XName.Get("webUploadDef");
            protected static readonly XName ElemName_behavior = XName.Get("behavior");
            protected static readonly XName ElemName_rowStopCondition = XName.Get("rowStopCondition");
            protected static readonly XName ElemName_maxOptionCount = XName.Get("maxOptionCount");

            protected static readonly XName ElemName_defaultOption = XName.Get("defaultOption");

            protected static readonly XName ElemName_columns = XName.Get("columns");
            protected static readonly XName ElemName_column = XName.Get("column");

            protected static readonly XName ElemName_source = XName.Get("source");
            protected static readonly XName ElemName_sheet = XName.Get("sheet");
            protected static readonly XName ElemName_headerRange = XName.Get("headerRange");

            protected static readonly XName AttrName_optionId = XName.Get("optionId");
            protected static readonly XName AttrName_name = XName.Get("name");
            protected static readonly XName AttrName_row = XName.Get("row");
            /// <summary>
            /// Attribute of headerRange; the same local name is also the element name in
            /// ElemName_column.
            /// </summary>
            protected static readonly XName AttrName_column = XName.Get("column");
            protected static readonly XName AttrName_columnCount = XName.Get("columnCount");
            protected static readonly XName AttrName_type = XName.Get("type");
            protected static readonly XName AttrName_source = XName.Get("source");
            protected static readonly XName AttrName_target = XName.Get("target");
        }

        /// <summary>
        /// The definition is captured at construction and read only when ToXml runs, so later
        /// changes to it are reflected.
        /// </summary>
        private sealed class ImportDefinitionXmlWriter : ImportDefinitionXmlBase
        {
            private readonly UploadDefinition _uploadDefinition;
            public ImportDefinitionXmlWriter(UploadDefinition uploadDefinition)
            {
                if (uploadDefinition == null) throw new ArgumentNullException("uploadDefinition");

                _uploadDefinition = uploadDefinition;
            }

            public string ToXml()
            {
                // The behavior element, with rowStopCondition and maxOptionCount, is always
                // written, and the other sections only when they have data. Format "#0" writes at
                // least one digit and no group separators, so 200 becomes "200" and 0 becomes "0".
                XElement rootElem = new XElement(

                    ElemName_webUploadDef,
                    new XElement(
                        ElemName_behavior,
                        new XElement(ElemName_rowStopCondition, _uploadDefinition.RowStopCondition.ToStringValue()),
                        new XElement(ElemName_maxOptionCount, _uploadDefinition.MaxOptionCount.ToString("#0"))
                        )
                );

                // Append <defaultOption> to <webUploadDef>
                if (!string.IsNullOrEmpty(_uploadDefinition.DefaultOptionId))
                {
                    // An empty DefaultOptionId is not written, so it reads back as null.
                    XElement elem = new XElement(ElemName_defaultOption, new XAttribute(AttrName_optionId, _uploadDefinition.DefaultOptionId));
                    rootElem.Add(elem);
                }

                // Append <source> with optional <sheet> and <headerRange> child elements to <webUploadDef>
                if (!string.IsNullOrEmpty(_uploadDefinition.SourceSheetName) || _uploadDefinition.SourceHeaderRange != null)
                {
                    // Created only when a sheet name or header range exists, and each child is
                    // added only if its own value is present.
                    XElement sheetMappingElem = new XElement(ElemName_source);

                    if (!string.IsNullOrEmpty(_uploadDefinition.SourceSheetName))
                        sheetMappingElem.Add(new XElement(ElemName_sheet, new XAttribute(AttrName_name, _uploadDefinition.SourceSheetName)));

                    // Only row, column and columnCount are written; the reader passes the constant
                    // 1 as the third constructor argument instead of a stored value.
                    if (_uploadDefinition.SourceHeaderRange != null)
                        sheetMappingElem.Add(
                            new XElement(ElemName_headerRange,
                                new XAttribute(AttrName_row, _uploadDefinition.SourceHeaderRange.Row.ToString("#0")),
                                new XAttribute(AttrName_column, _uploadDefinition.SourceHeaderRange.Column.ToString("#0")),
                                new XAttribute(AttrName_columnCount, _uploadDefinition.SourceHeaderRange.ColumnCount.ToString("#0")))
                            );

                    rootElem.Add(sheetMappingElem);
                }

                // Append <columns> to <webUploadDef>
                if (_uploadDefinition.ColumnDefinitions != null)
                {
                    // Action columns get only type and source. Property columns also get a target
                    // when they have one, so an unmapped property column reads back with a null
                    // target. SourceColumn must not be null here, since XAttribute rejects a null
                    // value.
                    Func<ColumnDefinitionInfo, XElement> selector = c =>
                    {
                        XElement colDefElem = new XElement(ElemName_column,
                            new XAttribute(AttrName_type, c.Type.ToStringValue()),
                            new XAttribute(AttrName_source, c.SourceColumn));

                        if (c.Type == ColumnDefinitionType.Property && c.TargetPropertyId != null)
                            colDefElem.Add(new XAttribute(AttrName_target, c.TargetPropertyId));

                        return colDefElem;
                    };

                    // XElement enumerates the lazy Select while it is being constructed, so the
                    // column list is captured here in list order. The reader and the mapping
                    // indexes depend on that order.
                    XElement columnsElem = new XElement(ElemName_columns, _uploadDefinition.ColumnDefinitions.Select(selector));
                    rootElem.Add(columnsElem);
                }

                // Create document
                XDocument doc = new XDocument();
                doc.Add(rootElem);

                // XDocument.ToString returns indented XML without an XML declaration.
                return doc.ToString();
            }
        }

        /// <summary>
        /// Parses once in the constructor, then each getter reads its own part of the document by
        /// XPath.
        /// </summary>
        private sealed class ImportDefinitionXmlReader : ImportDefinitionXmlBase
        {
            private readonly string _xml;
            private readonly XDocument _xDoc;

            public ImportDefinitionXmlReader(string xml)
            {
                _xml = xml;
                // Null, empty or whitespace text leaves _xDoc null, which FromXml turns into a
                // null result. Any other text is parsed right away, so malformed XML throws here.
                _xDoc = !string.IsNullOrWhiteSpace(_xml) ? XDocument.Parse(_xml) : null;
            }

            public UploadDefinition FromXml()
            {
                // Each getter works independently and supplies its own default when its part is
                // absent.
                return (_xDoc == null) ? null : new UploadDefinition
                {
                    RowStopCondition = getRowStopCondition(),
                    MaxOptionCount = getMaxOptionCount(),
                    DefaultOptionId = getDefaultOptionId(),
                    SourceSheetName = getSourceSheetName(),
                    SourceHeaderRange = getSourceHeaderRange(),
                    ColumnDefinitions = getColumnDefinitions()
                };
            }

            private RowStopCondition getRowStopCondition()
            {
                RowStopCondition rowStopCondition = RowStopCondition.None;

                // The leading // matches a webUploadDef element anywhere in the document, not only
                // at the root, and XPathSelectElement takes the first match.
                XElement elem = _xDoc.XPathSelectElement("//webUploadDef/behavior/rowStopCondition");
                if (elem != null && !string.IsNullOrWhiteSpace(elem.Value))
                {
                    // None is passed as the fallback value for text that does not convert.
                    rowStopCondition = elem.Value.ToEnumValue<RowStopCondition>(RowStopCondition.None, true);
                }

                return rowStopCondition;
            }

            private int getMaxOptionCount()
            {
                int maxOptionCount = UploadDefinition.DefaultMaxOptionCount;

                XElement elem = _xDoc.XPathSelectElement("//webUploadDef/behavior/maxOptionCount");
                if (elem != null && !string.IsNullOrWhiteSpace(elem.Value))
                {
                    // TryParse writes 0 into maxOptionCount on failure, so unparsable text gives
                    // 0, while an absent or blank element keeps 200.
                    int.TryParse(elem.Value, out maxOptionCount);
                }

                return maxOptionCount;
            }

            private string getDefaultOptionId()
            {
                string optionId = null;

                // A missing element or a missing optionId attribute both give null.
                XElement defOptionElem = _xDoc.XPathSelectElement("//webUploadDef/defaultOption");
                if (defOptionElem != null)
                {
                    XAttribute attr = defOptionElem.Attribute(AttrName_optionId);
                    if (attr != null)
                        optionId = attr.Value;
                }

                return optionId;
            }

            private string getSourceSheetName()
            {
                string name = null;

                XElement elem = _xDoc.XPathSelectElement("//webUploadDef/source/sheet");
                if(elem != null)
                {
                    XAttribute attr = elem.Attribute(AttrName_name);
                    if (attr != null)
                        name = attr.Value; 
                }

                return name;
            }

            private CellRangeInfo getSourceHeaderRange()
            {
                CellRangeInfo cellRangeInfo = null;

                // Unparsable attribute text becomes -1; for example, row="x" gives row -1.
                Func<XAttribute, int> getIntValue = attr => { int val; if (!int.TryParse(attr.Value, out val)) val = -1; return val; };

                XElement elem = _xDoc.XPathSelectElement("//webUploadDef/source/headerRange");
                if (elem != null)
                {
                    // The third argument is always 1, because the writer stores no value for it.
                    cellRangeInfo = new CellRangeInfo(
                        getIntValue(elem.Attribute(AttrName_row)),
                        getIntValue(elem.Attribute(AttrName_column)),
                        1,
                        getIntValue(elem.Attribute(AttrName_columnCount)));
                }

                return cellRangeInfo;
            }

            private List<ColumnDefinitionInfo> getColumnDefinitions()
            {
                // Elements come back in document order, so the column order written by ToXml is
                // kept.
                IEnumerable<XElement> columnElements = _xDoc.XPathSelectElements("//webUploadDef/columns/column");

                Func<XAttribute, string, string> getAttrValue = (attr, defaultValue) => attr != null ? attr.Value : defaultValue;

                Func<XElement, ColumnDefinitionInfo> selector = (elem) =>
                {
                    // Parse <column> element attributes.
                    string type = getAttrValue(elem.Attribute(AttrName_type), null);
                    // A missing type attribute passes null to the conversion, with None as the
                    // fallback.
                    ColumnDefinitionType colDefType = type.ToEnumValue(ColumnDefinitionType.None, true);


                    string source = getAttrValue(elem.Attribute(AttrName_source), null);

                    // Only Action produces an action column. None, from a missing or unknown type,
                    // becomes a property column just like Property.
                    if (colDefType == ColumnDefinitionType.Action)
                        return ColumnDefinitionInfo.CreateActionColumn(source);
                    else // Concluded the colDefType is either None or Property
                    {
                        string target = getAttrValue(elem.Attribute(AttrName_target), null);
                        return ColumnDefinitionInfo.CreatePropertyColumn(source, target);
                    }
                };

                // With no columns element, the result is an empty list rather than null, so
                // IsEmpty then depends only on DefaultOptionId.
                return columnElements.Select(selector).ToList();
            }
        } 
        #endregion
    }
}
