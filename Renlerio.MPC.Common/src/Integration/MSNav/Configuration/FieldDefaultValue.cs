/*
 * Holds the "for" and "value" attributes of one `<defaultValue>` element, plus a reference to the
 * `FieldDefaultInfo` that owns it. The setters are private, so the fields are set once in
 * `FromXElement` and never change.
 */
using Renlerio.Core.Utility.Xml;
using System.Xml.Linq;

namespace Renlerio.MPC.Common.Integration.MSNav.Configuration
{
   public sealed class FieldDefaultValue
   {
      #region Constants

      private static readonly XName AttrName_value = XName.Get("value");
      private static readonly XName AttrName_for = XName.Get("for");

      #endregion Constants

      #region Instance Properties

      /// <summary>
      /// Set by `FieldDefaultInfo.FromXElement` to the object whose Values array contains this
      /// value.
      /// </summary>
      public FieldDefaultInfo ParentDefault { get; private set; }
      /// <summary>
      /// Compared by `FieldDefaultInfo.SelectValue` with a lowercased posting type name such as
      /// "material".
      /// </summary>
      public string For { get; private set; }
      public string Value { get; private set; }

      #endregion Instance Properties

      #region Constructors

      private FieldDefaultValue() { }
      
      #endregion Constructors

      #region Public Methods

      internal static FieldDefaultValue FromXElement(FieldDefaultInfo parentDefault, XElement defaultValueElem)
      {
         var val = new FieldDefaultValue
         {
            ParentDefault = parentDefault,
            For = defaultValueElem.Attr(AttrName_for),
            Value = defaultValueElem.Attr(AttrName_value)
         };

         return val;
      }

      #endregion Public Methods
   }
}
