/*
 * Builds diagnostic snapshots of configurator objects (categories, selections, options, properties
 * and rules) from the compatibility engine returned for the current user state. GetInspectObject
 * dispatches on the requested type to a builder. Each builder resolves the object by client id or
 * id, fills an attributes record and attaches references to related objects. Every value is
 * wrapped in an InspectVal with a numeric second argument, and list members get multiples of ten
 * by position. Rule-capable categories and options get a rule-aware result subtype, and
 * appendRuleRefs then adds the rules that reference them; it must run after attributes is set,
 * because it writes into it.
 */
using Renlerio.Core.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.Rules;
using Renlerio.MPC.Common.StateManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Renlerio.MPC.WebComponents.Configurator.Diag
{
   internal sealed class InspectFactory
   {
      /// <summary>
      /// Matches req.type case-insensitively, so "Category" and "CATEGORY" both reach getCategory.
      /// Any other type returns null, as does getRule or getProperty when nothing resolves.
      /// </summary>
      internal object GetInspectObject(ObjectInspector.InspectObjRequestDefn req)
      {
         CompatEngine engine = UserState.Util.GetEngineDirect(null);

         switch (req.type.ToLowerInvariant())
         {
            case "category":
               return getCategory(engine, req.clientId);
            case "selection":
               return getSelection(engine, req);
            case "property":
               return getProperty(engine, req);
            case "option":
               return getOption(engine, req.clientId);
            case "rule":
               return getRule(engine, req.id);
         }

         return null;
      }

      #region Selection

      /// <summary>
      /// The clientId must resolve to a category. The result is the rule subtype only when the
      /// category is a UserRuleCategory, and properties stays null when the category has no static
      /// properties.
      /// </summary>
      private InspectCategory getCategory(CompatEngine engine, string clientId)
      {
         var cat = engine.CategoryOptionInfo.GetCategoryByClientId(clientId);
         // Joins id and description unless AreEqual reports them equal: id "X1" with description
         // "Body" gives "X1: Body", while id "X1" with description "X1" gives just "X1".
         var fullName = new Func<string, string, string>((id, desc) => id.AreEqual(desc) ? id : id + ": " + desc);

         InspectCategory retval = cat is UserRuleCategory ? new InspectRuleCategory() : new InspectCategory();

         retval.attributes = new InspectVal<InspectCategoryAttributes>(new InspectCategoryAttributes
         {
            id = new InspectVal<string>(cat.Id, 0),
            clientId = new InspectVal<string>(cat.ClientId, 10),
            desc = new InspectVal<string>(cat.Description, 20),
            seqNo = new InspectVal<int>(cat.SeqNo, 60),
            tab = new InspectVal<string>(cat.TabId, 130),
            superCat = new InspectVal<string>(fullName(cat.SuperCategory.Id, cat.SuperCategory.Description), 140),
            selMode = new InspectVal<string>(cat.Selections.Selectability.ToString(), 160),
            selCount = new InspectVal<int>(cat.SelCount, 170),
            displayState = new InspectVal<string>(cat.DisplayState.ToString(), 190),
            runtimeType = new InspectVal<string>(cat.RuntimeType.ToString(), 200),
            isConfigurable = new InspectVal<bool>(cat.IsConfigurable, 220),
            isExcluded = new InspectVal<bool>(cat.Excluded, 230),
            isRequired = new InspectVal<bool>(cat.Required, 270),
            isError = new InspectVal<bool>(cat.Error, 240),
            isMetaCategory = new InspectVal<bool>(cat.IsMetaCategory, 250)
         }, 30);

         InspectVal<InspectQualifiedPropertyRef>[] propRefs = enumCategoryProperties(engine.CategoryOptionInfo.PropSheet, cat).ToArray();

         if (propRefs.Length != 0)
         {
            retval.properties = new InspectVal<InspectVal<InspectQualifiedPropertyRef>[]>(propRefs, 40);
         }

         // For non-rule categories the as casts give null, so this call does nothing; it relies on
         // attributes having been assigned above.
         appendRuleRefs(retval as InspectRuleCategory, engine, cat as UserRuleCategory);

         return retval;
      }

      /// <summary>
      /// Yields only the category's static properties, in EnumProperties order, with second
      /// arguments 0, 10, 20 and so on; their values come from the category getRef overload.
      /// </summary>
      private IEnumerable<InspectVal<InspectQualifiedPropertyRef>> enumCategoryProperties(IPropSheetCalc fps, UserCategory cat)
      {
         int idx = 0;

         foreach (var prop in cat.EnumProperties().Where(p => p.IsStatic))
         {
            yield return new InspectVal<InspectQualifiedPropertyRef>(getRef(fps, cat, prop), idx * 10);
            idx++;
         }
      }

      /// <summary>
      /// The clientId may carry a leading "O", so "O1234567" and "1234567" resolve alike. Anything
      /// that is not exactly seven characters after stripping yields the unresolved placeholder.
      /// </summary>
      private InspectSelection getSelection(CompatEngine engine, ObjectInspector.InspectObjRequestDefn req)
      {
         string fullClientId = req.clientId.StartsWith("O") ? req.clientId.Substring(1) : req.clientId;

         if (fullClientId.Length != 7)
         {
            return getInvalidSelection(fullClientId);
         }

         Selection sel = engine.CategoryOptionInfo.GetSelectionByClientId(fullClientId);
         IUserOption opt;

         // When no selection matches the client id, or the one found has a different id than
         // requested, the option part of the client id is looked up instead. That option is
         // reported as not selected, or as unresolved if it is also absent.
         if (sel == null || req.id != sel.Id)
         {
            opt = engine.CategoryOptionInfo.GetOptionByClientId(Selection.ExtractOptionId(fullClientId));

            return opt == null ? getInvalidSelection(fullClientId) : getNonSelectedSelection(engine, opt);
         }

         opt = sel.Option;
         IUserCategory cat = sel.Category;
         var fps = engine.CategoryOptionInfo.PropSheet;
         InspectSelection retval = opt is UserRuleOption ? new InspectRuleSelection() : new InspectSelection();

         retval.parent = new InspectVal<InspectQualifiedObjectRef>(getRef(sel.Category), 10);
         retval.defn = new InspectVal<InspectQualifiedObjectRef>(getRef(opt), 20);

         // recordId is filled only when the owning category's BOM usage is LineItem and otherwise
         // stays null; seqNo comes from the option, not the selection.
         retval.attributes = new InspectVal<InspectSelectionAttributes>(new InspectSelectionAttributes
         {
            id = new InspectVal<string>(sel.Id, 0),
            clientId = new InspectVal<string>(sel.ClientId, 10),
            desc = new InspectVal<string>(sel.Description, 20),
            seqNo = new InspectVal<int>(opt.SeqNo, 60),
            recordId = cat.BomInfo.Usage == CategoryUsage.LineItem ? new InspectVal<string>(sel.RecordId, 70) : null,
            selCount = new InspectVal<int>(sel.Option.SelCount, 170),
            instanceId = new InspectVal<int>(sel.InstanceId, 180),
            isConfigurable = new InspectVal<bool>(cat.IsConfigurable, 220)
         }, 30);

         // Unlike categories, a selection lists only the non-static properties of its category,
         // valued from the selection's own column.
         InspectVal<InspectQualifiedPropertyRef>[] propRefs = enumSelectionProperties(fps, sel).ToArray();

         if (propRefs.Length != 0)
         {
            retval.properties = new InspectVal<InspectVal<InspectQualifiedPropertyRef>[]>(propRefs, 40);
         }

         appendRuleRefs(retval as InspectRuleSelection, engine, opt as UserRuleOption);

         return retval;
      }

      /// <summary>
      /// Placeholder for a client id that resolves to nothing: only an id of the form
      /// "&lt;clientId&gt; (unresolved)" is set, with no parent, definition or properties.
      /// </summary>
      private InspectSelection getInvalidSelection(string fullClientId)
      {
         return new InspectSelection
         {
            attributes = new InspectVal<InspectSelectionAttributes>(new InspectSelectionAttributes { id = new InspectVal<string>(fullClientId + " (unresolved)", 0) }, 10)
         };
      }

      /// <summary>
      /// Describes an option that exists but has no matching selection. It gives a parent, a
      /// definition and an id suffixed " (not selected)", but no properties or record data.
      /// </summary>
      public InspectSelection getNonSelectedSelection(CompatEngine engine, IUserOption opt)
      {
         InspectSelection retval = opt is UserRuleOption ? new InspectRuleSelection() : new InspectSelection();

         retval.parent = new InspectVal<InspectQualifiedObjectRef>(getRef(opt.Category), 10);
         retval.defn = new InspectVal<InspectQualifiedObjectRef>(getRef(opt), 20);

         retval.attributes = new InspectVal<InspectSelectionAttributes>(new InspectSelectionAttributes
         {
            id = new InspectVal<string>(opt.Id + " (not selected)", 0),
         }, 30);

         appendRuleRefs(retval as InspectRuleSelection, engine, opt as UserRuleOption);

         return retval;
      }

      /// <summary>
      /// Each overload returns without change if either argument is null, which happens whenever
      /// the as cast at the call site failed. Otherwise it sets isInRule and adds the premise and
      /// conclusion rule lists, leaving each list null when it is empty.
      /// </summary>
      private void appendRuleRefs(InspectRuleSelection selection, CompatEngine engine, UserRuleOption opt)
      {
         if (selection == null || opt == null)
         {
            return;
         }

         selection.attributes.val.isInRule = new InspectVal<bool>(opt.IsInRule, 260);

         var rulesWherePremRefs = enumRulesWhereInPremise(engine, opt).ToArray();

         if (rulesWherePremRefs.Length != 0)
         {
            selection.rulesWhereInPremise = new InspectVal<InspectVal<InspectQualifiedObjectRef>[]>(rulesWherePremRefs, 50);
         }

         var rulesWhereConclRefs = enumRulesWhereInConclusion(engine, opt).ToArray();

         if (rulesWhereConclRefs.Length != 0)
         {
            selection.rulesWhereInConclusion = new InspectVal<InspectVal<InspectQualifiedObjectRef>[]>(rulesWhereConclRefs, 60);
         }
      }

      /// <summary>
      /// Same steps as the selection overload, applied to option results.
      /// </summary>
      private void appendRuleRefs(InspectRuleOption option, CompatEngine engine, UserRuleOption opt)
      {
         if (option == null || opt == null)
         {
            return;
         }

         option.attributes.val.isInRule = new InspectVal<bool>(opt.IsInRule, 260);

         var rulesWherePremRefs = enumRulesWhereInPremise(engine, opt).ToArray();

         if (rulesWherePremRefs.Length != 0)
         {
            option.rulesWhereInPremise = new InspectVal<InspectVal<InspectQualifiedObjectRef>[]>(rulesWherePremRefs, 50);
         }

         var rulesWhereConclRefs = enumRulesWhereInConclusion(engine, opt).ToArray();

         if (rulesWhereConclRefs.Length != 0)
         {
            option.rulesWhereInConclusion = new InspectVal<InspectVal<InspectQualifiedObjectRef>[]>(rulesWhereConclRefs, 60);
         }
      }

      /// <summary>
      /// Same steps for category results; the conclusion scan looks for the "C:" prefix instead of
      /// "S:".
      /// </summary>
      private void appendRuleRefs(InspectRuleCategory category, CompatEngine engine, UserRuleCategory cat)
      {
         if (category == null || cat == null)
         {
            return;
         }

         category.attributes.val.isInRule = new InspectVal<bool>(cat.IsInRule, 260);

         var rulesWherePremRefs = enumRulesWhereInPremise(engine, cat).ToArray();

         if (rulesWherePremRefs.Length != 0)
         {
            category.rulesWhereInPremise = new InspectVal<InspectVal<InspectQualifiedObjectRef>[]>(rulesWherePremRefs, 50);
         }

         var rulesWhereConclRefs = enumRulesWhereInConclusion(engine, cat).ToArray();

         if (rulesWhereConclRefs.Length != 0)
         {
            category.rulesWhereInConclusion = new InspectVal<InspectVal<InspectQualifiedObjectRef>[]>(rulesWhereConclRefs, 60);
         }
      }

      private IEnumerable<InspectVal<InspectQualifiedPropertyRef>> enumSelectionProperties(IPropSheetCalc fps, Selection sel)
      {
         int idx = 0;

         foreach (var prop in sel.Category.EnumProperties().Where(p => !p.IsStatic))
         {
            yield return new InspectVal<InspectQualifiedPropertyRef>(getRef(fps, sel, prop), idx * 10);
            idx++;
         }
      }

      /// <summary>
      /// Concatenates the rules EnumRules returns for Affects and for AffectsDefn without removing
      /// repeats, so a rule returned by both appears twice and is numbered twice.
      /// </summary>
      private IEnumerable<InspectVal<InspectQualifiedObjectRef>> enumRulesWhereInPremise(CompatEngine engine, UserRuleOption option)
      {
         var rules = engine.EnumRules(option.Affects).Concat(engine.EnumRules(option.AffectsDefn));

         return enumRules(rules);
      }

      private IEnumerable<InspectVal<InspectQualifiedObjectRef>> enumRulesWhereInConclusion(CompatEngine engine, UserRuleOption option)
      {
         // Matches "S:" followed by the option id as a whole word, ignoring case, against the
         // conclusion text of each rule EnumRules(null) yields. For id "ABC", "S:abc" matches but
         // "S:ABCD" does not.
         Regex reg = new Regex(@"\bS:" + option.Id + @"\b", RegexOptions.IgnoreCase);
         var items = engine.EnumRules(null).Where(r => reg.IsMatch(r.Conclusion));
         return enumRules(items);
      }

      private IEnumerable<InspectVal<InspectQualifiedObjectRef>> enumRulesWhereInPremise(CompatEngine engine, UserRuleCategory category)
      {
         var rules = engine.EnumRules(category.Affects).Concat(engine.EnumRules(category.AffectsDefn));

         return enumRules(rules);
      }

      private IEnumerable<InspectVal<InspectQualifiedObjectRef>> enumRulesWhereInConclusion(CompatEngine engine, UserRuleCategory category)
      {
         // Same word-bounded, case-insensitive match, using the "C:" prefix with the category id.
         Regex reg = new Regex(@"\bC:" + category.Id + @"\b", RegexOptions.IgnoreCase);
         var items = engine.EnumRules(null).Where(r => reg.IsMatch(r.Conclusion));
         return enumRules(items);
      }

      /// <summary>
      /// Numbers rules in enumeration order: index 0 gets second argument 0 and label "UserRule
      /// #1", index 1 gets 10 and "UserRule #2". The sequence is lazy, so the source is enumerated
      /// only when the caller calls ToArray.
      /// </summary>
      private IEnumerable<InspectVal<InspectQualifiedObjectRef>> enumRules(IEnumerable<IUserRule> rules)
      {
         int idx = 0;

         foreach (var rule in rules)
         {
            yield return new InspectVal<InspectQualifiedObjectRef>(getRef(rule, idx), idx * 10);
            idx++;
         }
      }

      #endregion Selection

      #region Option

      /// <summary>
      /// The client id must resolve to an option; the parent reference and isConfigurable both come
      /// from the owning category.
      /// </summary>
      private InspectOption getOption(CompatEngine engine, string clientId)
      {
         UserOption opt = engine.CategoryOptionInfo.GetOptionByClientId(clientId);
         IUserCategory cat = opt.Category;
         var fullName = new Func<string, string, string>((id, desc) => id.AreEqual(desc) ? id : id + ": " + desc);
         InspectOption retval = opt is UserRuleOption ? new InspectRuleOption() : new InspectOption();

         retval.parent = new InspectVal<InspectQualifiedObjectRef>(getRef(cat), 10);

         retval.attributes = new InspectVal<InspectOptionAttributes>(new InspectOptionAttributes
         {
            id = new InspectVal<string>(opt.Id, 0),
            clientId = new InspectVal<string>(opt.ClientId, 10),
            desc = new InspectVal<string>(opt.Description, 20),
            seqNo = new InspectVal<int>(opt.SeqNo, 60),
            selCount = new InspectVal<int>(opt.SelCount, 170),
            longDesc = new InspectVal<string>(opt.LongDescription, 80),
            subCat = new InspectVal<string>(fullName(opt.SubCategory.Id, opt.SubCategory.Description), 150),
            isStandard = new InspectVal<bool>(opt.IsStandard, 210),
            isConfigurable = new InspectVal<bool>(cat.IsConfigurable, 220)
         }, 30);

         appendRuleRefs(retval as InspectRuleOption, engine, opt as UserRuleOption);

         return retval;
      }
      #endregion Option

      #region Property

      /// <summary>
      /// Resolves a property from the client id and the requested id. It returns null when the
      /// client id has an unexpected length, and an InspectProperty carrying only objectType when
      /// no category resolves.
      /// </summary>
      private InspectProperty getProperty(CompatEngine engine, ObjectInspector.InspectObjRequestDefn req)
      {
         IUserCategoryOptionInfo uco = engine.CategoryOptionInfo;
         var fps = engine.CategoryOptionInfo.PropSheet;
         // A leading "P" strips two characters, so "PX0A1B" becomes "0A1B". The remainder must be
         // 4 characters (row only) or 11 (row plus a 7-character selection client id).
         string fullClientId = req.clientId.StartsWith("P") ? req.clientId.Substring(2) : req.clientId;

         if (fullClientId.Length != 4 && fullClientId.Length != 11)
         {
            return null;
         }

         // MathUtil.FromBase36 turns the first four characters into the property row, which is
         // used both for the category lookup and for GetProperty below.
         string propRow = fullClientId.Substring(0, 4);
         string selectionClientId = fullClientId.Length > 4 ? fullClientId.Substring(4) : null;
         // Removes surrounding brackets so the "[cat.prop]" id that attr.id produces below can be
         // passed back in: "[C1.P2]" becomes "C1.P2".
         string propId = (req.id[0] == '[' && req.id[req.id.Length - 1] == ']') ? req.id.Substring(1, req.id.Length - 2) : req.id;
         int row = MathUtil.FromBase36(propRow);
         IUserCategory cat;
         Selection sel;
         InspectProperty retval;

         if (selectionClientId == null)
         {
            // Without a selection, an id with a dot after its first character names the category
            // by the text before the dot; otherwise the category is the one owning the row.
            int dotPos = propId.IndexOf('.');

            if (dotPos > 0)
            {
               cat = uco.GetCategoryById(propId.Substring(0, dotPos));
               sel = null;
            }
            else
            {
               cat = engine.CategoryOptionInfo.GetCategoryByRow(row);
               sel = null;
            }
         }
         else
         {
            sel = uco.GetSelectionByClientId(selectionClientId);
            cat = sel == null ? null : sel.Category;
         }

         retval = new InspectProperty();

         if (cat != null)
         {
            UserProperty prop = cat.GetProperty(row);

            retval.parent = new InspectVal<InspectQualifiedObjectRef>(getRef(cat), 10);

            // The instance subtype is chosen under exactly the condition that guards the value
            // block below, so the cast there holds.
            InspectPropertyAttributes attr = (sel != null || prop.IsStatic) ? new InspectInstancePropertyAttributes() : new InspectPropertyAttributes();

            retval.attributes = new InspectVal<InspectPropertyAttributes>(attr, 30);

            attr.id = new InspectVal<string>("[" + cat.Id + "." + prop.Id + "]", 0);
            attr.clientId = new InspectVal<string>(req.clientId, 10);
            attr.desc = new InspectVal<string>(prop.Label, 20);
            attr.seqNo = new InspectVal<int>(prop.SeqNo, 60);
            attr.dataType = new InspectVal<string>(prop.DataType.ToString(), 110);
            attr.source = new InspectVal<string>(fps.GetPropSource(prop.Row), 120);
            attr.isRequired = new InspectVal<bool>(prop.IsRequired, 270);
            attr.isHidden = new InspectVal<bool>(fps.HasFlag(prop.Row, PropSheetFlag.Hide), 280);
            attr.isEditable = new InspectVal<bool>(prop.IsEditable, 290);
            attr.isOverridable = new InspectVal<bool>(prop.IsOverridable, 300);
            attr.isNullable = new InspectVal<bool>(prop.Nullability != PropertyNullability.None, 310);
            attr.isStatic = new InspectVal<bool>(prop.IsStatic, 320);

            if (sel != null || prop.IsStatic)
            {
               InspectInstancePropertyAttributes iAttr = (InspectInstancePropertyAttributes)attr;

               // Static properties keep the request's client id, while instance properties replace
               // it with the selection's property control id.
               if (!prop.IsStatic)
               {
                  iAttr.clientId.val = sel.GetClientPropertyControlId(fps, prop.Row);
               }

               // Static properties are read from column 3 of the property sheet, and instance
               // properties from the selection's column.
               var values = getPropertyValuesForDisplay(fps, prop.IsStatic ? 3 : sel.Col, prop);

               iAttr.value = new InspectVal<string>(values.Value, 90);
               iAttr.formattedValue = new InspectVal<string>(values.FormattedValue, 100);
            }
         }

         return retval;
      }
      #endregion Property

      #region Rule

      /// <summary>
      /// Gathers the rule with this id and all of its sub-rules, sorted by Id. The first in that
      /// order supplies the header attributes, and each member contributes one conclusion. Returns
      /// null when nothing matches.
      /// </summary>
      private InspectRule getRule(CompatEngine engine, string id)
      {
         var children = engine.EnumRules(null).Where(r => r.Id.AreEqual(id) || r.IsSubRuleOf(id)).OrderBy(r => r.Id).ToArray();
         if (children.Length == 0)
         {
            return null;
         }

         IUserRule rule = children[0];

         InspectRule retval = new InspectRule
         {
            attributes = new InspectVal<InspectRuleAttributes>(new InspectRuleAttributes
            {
               id = new InspectVal<string>(rule.Id, 0),
               state = new InspectVal<bool>(rule.State, 30),
               deferBehavior = new InspectVal<string>(rule.RuleBehavior.ToString(), 40),
               premise = new InspectVal<string>(rule.Premise, 50)
            }, 10)
         };

         InspectVal<InspectRuleConclusionInfo>[] concls = enumConclusions(children).ToArray();
         if (concls.Length != 0)
         {
            retval.conclusions = new InspectVal<InspectVal<InspectRuleConclusionInfo>[]>(concls, 70);
         }

         return retval;
      }

      /// <summary>
      /// Each conclusion's fields get idx*11 plus 0 to 5: the first uses 0–5 and the second 11–16,
      /// so the groups never overlap. The conclusion itself gets idx*10 and a 1-based label. The
      /// foreach casts each IUserRule to UserRule.
      /// </summary>
      private IEnumerable<InspectVal<InspectRuleConclusionInfo>> enumConclusions(IEnumerable<IUserRule> rules)
      {
         int idx = 0;

         foreach (UserRule rule in rules)
         {
            yield return new InspectVal<InspectRuleConclusionInfo>(new InspectRuleConclusionInfo
            {
               __dispLabel = "Concl #" + (idx + 1),
               type = new InspectVal<string>(rule.RawType, (idx * 10) + idx + 0),
               autoFixBehavior = new InspectVal<string>(rule.AutoFixBehavior.ToString(), (idx * 10) + idx + 1),
               priority = new InspectVal<short>(rule.Priority, (idx * 10) + idx + 2),
               conclusion = new InspectVal<string>(rule.Conclusion, (idx * 10) + idx + 3),
               message = new InspectVal<string>(rule.GetRuleMessage(), (idx * 10) + idx + 4),
               inverted = new InspectVal<bool>(rule.IsElse(), (idx * 10) + idx + 5)
            }, idx * 10);

            idx++;
         }
      }
      #endregion Rule

      #region DispRefs

      /// <summary>
      /// Category reference whose display text is "Category: " followed by the description.
      /// </summary>
      private InspectQualifiedObjectRef getRef(IUserCategory cat)
      {
         return new InspectQualifiedObjectRef
         {
            type = "Category",
            id = cat.Id,
            desc = cat.Description,
            clientId = cat.ClientId,
            __inspectable = true,
            __dispText = "Category: " + cat.Description
         };
      }

      /// <summary>
      /// Option reference whose display text is "Option: " followed by the description.
      /// </summary>
      private InspectQualifiedObjectRef getRef(IUserOption opt)
      {
         return new InspectQualifiedObjectRef
         {
            type = "Option",
            id = opt.Id,
            desc = opt.Description,
            clientId = opt.ClientId,
            __inspectable = true,
            __dispText = "Option: " + opt.Description
         };
      }

      /// <summary>
      /// The rule id doubles as the client id and there is no description. The display text shows
      /// the raw type in parentheses before the id, and index gives a 1-based label.
      /// </summary>
      private InspectQualifiedObjectRef getRef(IUserRule rule, int index)
      {
         return new InspectQualifiedObjectRef
         {
            type = "UserRule",
            id = rule.Id,
            desc = null,
            clientId = rule.Id,
            __inspectable = true,
            __dispText = "UserRule: (" + rule.RawType + ") " + rule.Id,
            __dispLabel = "UserRule #" + (index + 1)
         };
      }

      /// <summary>
      /// Reads values from column 3, matching getProperty's handling of static properties; the id
      /// has the form "&lt;category id&gt;.&lt;property id&gt;".
      /// </summary>
      private InspectQualifiedPropertyRef getRef(IPropSheetCalc fps, UserCategory cat, UserProperty prop)
      {
         var values = getPropertyValuesForDisplay(fps, 3, prop);

         InspectQualifiedPropertyRef retval = new InspectQualifiedPropertyRef
         {
            type = "Property",
            id = cat.Id + "." + prop.Id,
            desc = prop.Label,
            clientId = prop.ClientId,
            value = values.Value,
            formattedValue = values.FormattedValue,
            __inspectable = true,
            __dispText = values.FormattedValue,
            __dispLabel = prop.Id
         };
         return retval;
      }

      /// <summary>
      /// Reads values from the selection's column and uses the selection's property control id as
      /// the client id, as getProperty does for instance properties.
      /// </summary>
      private InspectQualifiedPropertyRef getRef(IPropSheetCalc fps, Selection sel, UserProperty prop)
      {
         var values = getPropertyValuesForDisplay(fps, sel.Col, prop);

         InspectQualifiedPropertyRef retval = new InspectQualifiedPropertyRef
         {
            type = "Property",
            id = sel.Category.Id + "." + prop.Id,
            desc = prop.Label,
            clientId = sel.GetClientPropertyControlId(fps, prop.Row),
            value = values.Value,
            formattedValue = values.FormattedValue,
            __inspectable = true,
            __dispText = values.FormattedValue,
            __dispLabel = prop.Id
         };
         return retval;
      }

      /// <summary>
      /// A null read shows "(NULL)", and a calculation error shows its ToString, in both fields.
      /// String values are wrapped in double quotes before and after formatting, so abc becomes
      /// "abc". Other types give the raw ToString and the ApplyFormat output.
      /// </summary>
      private PropValues getPropertyValuesForDisplay(IPropSheetCalc fps, int col, UserProperty prop)
      {
         PropValues retval = new PropValues();
         object val = fps.GetPropValue(prop.Row, col);

         if (val == null)
         {
            retval.Value = retval.FormattedValue = "(NULL)";
         }
         else if (val is PropSheetCalcError)
         {
            retval.Value = retval.FormattedValue = val.ToString();
         }
         else if (prop.DataType == PropertyDataType.String)
         {
            retval.Value = "\"" + val.ToString() + "\"";
            retval.FormattedValue = "\"" + prop.ApplyFormat(val) + "\"";
         }
         else
         {
            retval.Value = val.ToString();
            retval.FormattedValue = prop.ApplyFormat(val);
         }

         return retval;
      }
      #endregion DispRefs

      #region PropValues

      /// <summary>
      /// Holds the raw and formatted text pair produced by getPropertyValuesForDisplay.
      /// </summary>
      private class PropValues
      {
         public string Value;
         public string FormattedValue;
      }
      #endregion PropValues
   }
}
