/*
 * Turns one `<default>` configuration element into an entity key, a field id, a field type name
 * and the `<defaultValue>` children under it, and picks which of those values applies.
 * `FromXElement` is the only way to create an instance, because the constructor is private. It
 * creates the parent object before its values so that each value can refer back to it.
 * `SelectValue()` takes the first value, while `SelectValue(postingType)` matches on each value's
 * "for" attribute.
 */
using Renlerio.Core.Utility.Xml;
using System;
using System.Linq;
using System.Xml.Linq;

namespace Renlerio.MPC.Common.Integration.MSNav.Configuration
{
   public sealed class FieldDefaultInfo
   {
      #region Constants

      private static readonly XName NodeName_defaultValue = XName.Get("defaultValue");

      private static readonly XName AttrName_entityType = XName.Get("entityType");
      private static readonly XName AttrName_fieldId = XName.Get("fieldId");
      private static readonly XName AttrName_fieldTypeName = XName.Get("fieldTypeName");

      #endregion Constants

      #region Instance Properties

      /// <summary>
      /// Compared verbatim against keys built by `MSNavCompanySettings`, such as "Item" or
      /// "Item/Child".
      /// </summary>
      public string EntityTypeWithHeir { get; set; }
      public string FieldName { get; set; }
      public string FieldTypeName { get; set; }
      public FieldDefaultValue[] Values { get; set; }
      public bool HasValue => Values.Length > 0 && Values[0] != null;

      #endregion Instance Properties

      #region Constructors

      private FieldDefaultInfo() { }
      
      #endregion Constructors

      #region Public Methods

      internal FieldDefaultValue SelectValue()
      {
         var result = default(FieldDefaultValue);

         if (HasValue)
            result = Values[0];

         return result;
      }
      internal FieldDefaultValue SelectValue(MSNavItemPostingType postingType)
      {
         var result = default(FieldDefaultValue);

         if (Values != null)
         {
            // "for" must equal the lowercased enum name, so `Material` gives "material"; the match
            // is case-sensitive, and two values sharing one "for" make `SingleOrDefault` throw.
            var defaultVal = Values.Where(v => v.For == postingType.ToString().ToLowerInvariant()).SingleOrDefault();

            if (postingType == MSNavItemPostingType.Material && defaultVal == null)
               defaultVal = Values.Where(v => v.For == MSNavItemPostingType.Finished.ToString().ToLowerInvariant()).SingleOrDefault();

            if (defaultVal != null)
               result = defaultVal;
         }

         // Null when `Values` is null or when no value matches the requested or fallback posting
         // type.
         return result;
      }

      internal static FieldDefaultInfo FromXElement(XElement defaultElem)
      {
         var fieldDefault = new FieldDefaultInfo
         {
            EntityTypeWithHeir = defaultElem.Attr(AttrName_entityType),
            FieldName = defaultElem.Attr(AttrName_fieldId),
            FieldTypeName = defaultElem.Attr(AttrName_fieldTypeName)
         };

         var valueElems = defaultElem.Elements(NodeName_defaultValue);
         // `ToArray` evaluates the children once, in document order, so `Values` is a fixed array
         // whose entries all point to this parent.
         fieldDefault.Values = valueElems.Select(v => FieldDefaultValue.FromXElement(fieldDefault, v)).ToArray();

         return fieldDefault;
      }

      internal string ToDebugString()
      {
         // Example output: Item.Base_Unit_of_Measure (Code);  values(2): [ (finished: "PCS"),
         // (material: "KG") ].
         return string.Format("{0}.{1} ({2});  values({3}): [ {4} ]",
            EntityTypeWithHeir,
            FieldName,
            FieldTypeName,
            Values.Length,
            string.Join(", ", Values.Select(v => string.Format(@"({0}: ""{1}"")", v.For, v.Value)).ToArray()));
      }

      #endregion Public Methods
   }
}
