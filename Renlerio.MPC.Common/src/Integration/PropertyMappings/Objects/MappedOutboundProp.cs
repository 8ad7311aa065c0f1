/*
 * Immutable description of one outbound field mapping: which source property feeds which target
 * attribute, and how the value is typed, limited, defaulted, aggregated and sent under a header
 * name. The source reference may be a bare property id or a category-qualified path. PropID and
 * CatID parse it lazily with TryResolvePropRef and cache the parts in private fields that both
 * getters share. ConvertToTargetType turns a raw value into the type matching TargetDataType and
 * keeps the value as it is when parsing fails.
 */
using System;
using System.Text.RegularExpressions;

namespace Renlerio.MPC.Common.Integration.PropertyMappings.Objects
{
    [System.Diagnostics.DebuggerDisplay("Target Field: {TargetAttributeName}  Type: {TargetDataType}  Source Property: {SourcePropID}  Default: {DefaultValue}  HostHeaderName: {HostHeaderName}")]
    public sealed class MappedOutboundProp
    {
        private string _hostHeaderName;
        private string _propId;
        private string _catId;

        public Guid MappedAttributeID { get;}
        public string TargetAttributeName { get;}
        public string SourcePropID { get;}
        public bool IsEnabled { get;}
        public MappedDataType TargetDataType { get;}
        public string SeriesID { get;} 
        public string Env { get;}
        public int MaxLength { get;}
        public string DefaultValue { get;}
        public MissingBehavior MissingBehavior { get;}
        public AggregateFunction ConfigAggregate { get;}
        public AggregateFunction LineAggregate { get;}
        public string RefEntityName { get;}
        public string RefEntitySetName { get;}
        /// <summary>
        /// Falls back to TargetAttributeName whenever the stored header name is null; the
        /// constructor applies the same fallback.
        /// </summary>
        public string HostHeaderName => _hostHeaderName ?? TargetAttributeName;

        /// <summary>
        /// Whenever possible, the <see cref="SourcePropID"/> will be parsed.  If the source id is a fully-qualified <em>attribute path</em> -- i.e. CatID.PropID --
        /// then the resolved <c>PropID</c> value will be set to this property.
        /// </summary>
        public string PropID
        {
            get
            {
                // The first read parses and fills both _catId and _propId through the out
                // arguments, so a later CatID read needs no parse. An unparsable reference keeps
                // the raw text, so "Cat.Qty" gives "Qty" and "" stays "". A null SourcePropID
                // leaves the cache null, so it is parsed again on every read.
                if (_propId == null)
                {
                    if (!TryResolvePropRef(SourcePropID, out _catId, out _propId))
                    {
                        _propId = SourcePropID;
                    }
                }
                return _propId;
            }
        }

        /// <summary>
        /// Whenever possible, the <see cref="SourcePropID"/> will be parsed.  If the source id is a fully-qualified <em>attribute path</em> -- i.e. CatID.PropID --
        /// </summary>
        public string CatID
        {
            get
            {
                // A reference with no category, such as "Qty", leaves _catId null, so the parse
                // repeats on each read and the result stays null.
                if (_catId == null)
                {
                    TryResolvePropRef(SourcePropID, out _catId, out _);
                }

                return _catId;
            }
        }

        public MappedOutboundProp(Guid mappedAttributeId, string targetAttributeName, string sourcePropId, MappedDataType targetDataType, string seriesId, string env, int maxLength, string defaultValue, MissingBehavior missingBehavior, AggregateFunction configAggregate, AggregateFunction lineAggregate, string refEntityName, string refEntitySetName, bool isEnabled, string hostHeaderName)
        {
            MappedAttributeID = mappedAttributeId;
            TargetAttributeName = targetAttributeName;
            SourcePropID = sourcePropId;
            TargetDataType = targetDataType;
            SeriesID = seriesId;
            Env = env;
            MaxLength = maxLength;
            DefaultValue = defaultValue;
            MissingBehavior = missingBehavior;
            ConfigAggregate = configAggregate;
            LineAggregate = lineAggregate;
            RefEntityName = refEntityName;
            RefEntitySetName = refEntitySetName;
            IsEnabled = isEnabled;
            _hostHeaderName = hostHeaderName ?? targetAttributeName;
        }

        /// <summary>
        /// The first alternative allows optional brackets and spaces around an optional category
        /// made of word characters and hyphens, then a dot, then the property id. The second is a
        /// bare property id. Both capture PROPID, and a match may start anywhere in the input.
        /// </summary>
        private static Regex _catPropRegex = new Regex(@"(\s*\[?\s*(?'CATID'[\w-]+)?\.(?'PROPID'\w+)\s*\]?\s*)|(\s*(?'PROPID'\w+)\s*)");

        /// <summary>
        /// "Cat.Qty" and "[ Cat-1.Qty ]" give category "Cat" or "Cat-1" and property "Qty", while
        /// "Qty" or ".Qty" give a null category. Null, blank, or text with no word character
        /// returns false with both outputs null.
        /// </summary>
        public static bool TryResolvePropRef(string propRef, out string categoryId, out string propertyId)
        {
            if (!string.IsNullOrWhiteSpace(propRef))
            {
                var match = _catPropRegex.Match(propRef);
                if (match.Success)
                {
                    categoryId = match.Groups["CATID"].Success ? match.Groups["CATID"].Value : null;
                    propertyId = match.Groups["PROPID"].Value;
                    return true;
                }
            }
            categoryId = null;
            propertyId = null;
            return false;
        }

       public object ConvertToTargetType(object propValue)
       {
           // Null stays null for every target type, and types without a case below come back
           // unchanged.
           if (propValue == null)
               return null;

           // TryParse without a format provider uses the current culture, so separators in the
           // text must follow it.
           switch (TargetDataType)
           {
               case MappedDataType.Boolean:
                   bool boolValue;
                   // Boolean parses any value's string form. Every other branch parses the
                   // string form as well.
                   return bool.TryParse(propValue.ToString(), out boolValue) ? boolValue : propValue ;
               case MappedDataType.DateTime:
                   double dateValue;
                   // The number is read as an OLE Automation date: the whole part counts days and
                   // the fraction is the time of day, so "0.5" becomes noon on the base date. Text
                   // such as a formatted date fails the parse and is returned as given.
                   return double.TryParse(propValue.ToString(), out dateValue) ? DateTime.FromOADate(dateValue) : propValue;
               case MappedDataType.Decimal:
                   decimal decValue;
                   return decimal.TryParse(propValue.ToString(), out decValue) ? decValue : propValue;
               case MappedDataType.Double:
                   double dblValue;
                   return double.TryParse(propValue.ToString(), out dblValue) ? dblValue : propValue;
               case MappedDataType.Integer:
                   int intValue;
                   return int.TryParse(propValue.ToString(), out intValue) ? intValue : propValue;
               case MappedDataType.Money:
                   decimal moneyValue;
                   return decimal.TryParse(propValue.ToString(), out moneyValue) ? moneyValue : propValue;
           }

           return propValue;
       }
    }

}
