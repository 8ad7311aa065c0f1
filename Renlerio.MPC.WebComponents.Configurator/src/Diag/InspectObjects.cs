/*
 * Data shapes that InspectFactory fills for each kind of inspected object. Top-level shapes preset
 * objectType to their kind name, hold an attributes record and wrap every value in InspectVal. The
 * Rule-prefixed subclasses add lists of rules that reference the object in premise or conclusion;
 * these are filled only for rule-capable options and selections. Reference types carry an id, a
 * description and display hints for linking to other inspectable objects.
 */
namespace Renlerio.MPC.WebComponents.Configurator.Diag
{
   internal class InspectRule
   {
      public InspectVal<string> objectType = new InspectVal<string>("Rule", 0);
      public InspectVal<InspectRuleAttributes> attributes;
      public InspectVal<InspectVal<InspectRuleConclusionInfo>[]> conclusions;
   }

   /// <summary>
   /// Taken from the first rule, in Id order, of the group getRule collects.
   /// </summary>
   internal class InspectRuleAttributes
   {
      public InspectVal<string> id;
      public InspectVal<bool> state;
      public InspectVal<string> deferBehavior;
      public InspectVal<string> premise;
   }

   /// <summary>
   /// One instance per rule in that group, labelled "Concl #1", "Concl #2" and so on.
   /// </summary>
   internal class InspectRuleConclusionInfo
   {
      public string __dispLabel;
      public InspectVal<string> type;
      public InspectVal<string> conclusion;
      public InspectVal<string> autoFixBehavior;
      public InspectVal<short> priority;
      public InspectVal<string> message;
      public InspectVal<bool> inverted;
   }

   internal class InspectProperty
   {
      public InspectVal<string> objectType = new InspectVal<string>("Property", 0);
      public InspectVal<InspectQualifiedObjectRef> parent;
      public InspectVal<InspectPropertyAttributes> attributes;
   }

   internal class InspectPropertyAttributes
   {
      public InspectVal<string> id;
      public InspectVal<string> clientId;
      public InspectVal<string> desc;
      public InspectVal<int> seqNo;
      public InspectVal<string> dataType;
      public InspectVal<string> source;
      public InspectVal<bool> isRequired;
      public InspectVal<bool> isHidden;
      public InspectVal<bool> isEditable;
      public InspectVal<bool> isOverridable;
      public InspectVal<bool> isNullable;
      public InspectVal<bool> isStatic;
   }

   /// <summary>
   /// Used when a selection is known or the property is static; value and formattedValue then hold
   /// the text from getPropertyValuesForDisplay.
   /// </summary>
   internal class InspectInstancePropertyAttributes : InspectPropertyAttributes
   {
      public InspectVal<string> value;
      public InspectVal<string> formattedValue;
   }

   internal class InspectIdDesc
   {
      public string id;
      public string desc;
      public string __dispText;
      /// <summary>
      /// True whenever __dispText is neither null nor empty. Category, option and rule references
      /// always have text; property references can lack it only when their formatted value is
      /// empty.
      /// </summary>
      public bool __useDispText { get { return !string.IsNullOrEmpty(__dispText); } }
   }

   internal class InspectQualifiedObjectRef : InspectIdDesc
   {
      public string type;
      public string clientId;
      public bool __inspectable;
      public string __dispLabel;
   }

   /// <summary>
   /// value and formattedValue carry the same raw and formatted text the factory computes for the
   /// property; formattedValue is also copied into __dispText.
   /// </summary>
   internal class InspectQualifiedPropertyRef : InspectQualifiedObjectRef
   {
      public string value;
      public string formattedValue;
   }

   internal class InspectOption
   {
      public InspectVal<string> objectType = new InspectVal<string>("Option", 0);
      public InspectVal<InspectQualifiedObjectRef> parent;
      public InspectVal<InspectOptionAttributes> attributes;
   }

   /// <summary>
   /// Chosen only when the option is a UserRuleOption; each list stays null when no rule matches.
   /// </summary>
   internal class InspectRuleOption : InspectOption
   {
      public InspectVal<InspectVal<InspectQualifiedObjectRef>[]> rulesWhereInPremise;
      public InspectVal<InspectVal<InspectQualifiedObjectRef>[]> rulesWhereInConclusion;
   }

   internal class InspectOptionAttributes
   {
      public InspectVal<string> id;
      public InspectVal<string> clientId;
      public InspectVal<string> desc;
      public InspectVal<int> seqNo;
      public InspectVal<int> selCount;
      public InspectVal<string> longDesc;
      public InspectVal<string> subCat;
      public InspectVal<bool> isStandard;
      public InspectVal<bool> isConfigurable;
      public InspectVal<bool> isInRule;
   }

   internal class InspectSelection
   {
      public InspectVal<string> objectType = new InspectVal<string>("Selection", 0);
      public InspectVal<InspectQualifiedObjectRef> parent;
      public InspectVal<InspectQualifiedObjectRef> defn;
      public InspectVal<InspectSelectionAttributes> attributes;
      public InspectVal<InspectVal<InspectQualifiedPropertyRef>[]> properties;
   }

   internal class InspectRuleSelection : InspectSelection
   {
      public InspectVal<InspectVal<InspectQualifiedObjectRef>[]> rulesWhereInPremise;
      public InspectVal<InspectVal<InspectQualifiedObjectRef>[]> rulesWhereInConclusion;
   }

   /// <summary>
   /// recordId is set only for line-item categories, and isInRule only when the option is a rule
   /// option.
   /// </summary>
   internal class InspectSelectionAttributes
   {
      public InspectVal<string> id;
      public InspectVal<string> clientId;
      public InspectVal<string> desc;
      public InspectVal<int> seqNo;
      public InspectVal<string> recordId;
      public InspectVal<int> selCount;
      public InspectVal<int> instanceId;
      public InspectVal<bool> isConfigurable;
      public InspectVal<bool> isInRule;
   }
}
