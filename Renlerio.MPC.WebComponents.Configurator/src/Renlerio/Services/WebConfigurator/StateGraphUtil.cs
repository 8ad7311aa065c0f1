/*
 * Builds a snapshot of configurator state, called a state graph, from the current user state for
 * one compat engine, and attaches it to a configuration result when the request asks for one.
 * GetStateGraph chooses the engine and fills the top-level sections: system properties, context
 * variables and the tree of nested configurations. It then calls populateConfigurationState, which
 * adds rules and categories; each category carries its property definitions, property values,
 * selections and picker option rows. StateGraphType decides at every level whether the reduced
 * Min* objects (Server) or the full objects are built, and the StateGraphSpec flags decide which
 * sections are filled. A selection that holds a child configuration gets its own nested graph
 * through populateConfigurationState again, so the nesting follows the engine tree. Collections
 * come from iterators that are turned into arrays as they are assigned, so all engine state is
 * read during the GetStateGraph call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Services.WebConfigurator.Contracts;

namespace Renlerio.Services.WebConfigurator;

/// <summary>
/// The class has no fields; everything it reads comes from its arguments or from the user state
/// fetched inside GetStateGraph.
/// </summary>
public static class StateGraphUtil
{

    /// <summary>
    /// Does nothing when the parameters, their OperationBehaviors or the StateGraphParameters are
    /// null. That check runs before the null check on configResult, so a call that asks for no
    /// graph never throws. When a graph is requested, any StateGraph already on the result is
    /// replaced.
    /// </summary>
    internal static void IncludeStateGraph(ParametersBase parameters, ConfigurationResult configResult)
    {
        if (parameters?.OperationBehaviors?.StateGraphParameters == null)
        {
            return;
        }

        if (configResult == null)
        {
            // Reached only when a graph was requested; a null result then raises ArgumentException
            // rather than being skipped.
            throw new ArgumentException("Cannot add state graph to a null configuration result.");
        }

        configResult.StateGraph = GetStateGraph(parameters.OperationBehaviors.StateGraphParameters);
    }

    /// <summary>
    /// Only this top-level call fills Sys, ContextProperties and ConfigHierarchy. Nested graphs
    /// built for child configurations go only through populateConfigurationState, so they carry
    /// none of these three sections.
    /// </summary>
    internal static ConfigurationStateGraphBase GetStateGraph(ConfigStateGraphParameters parameters)
    {
        Renlerio.MPC.Common.StateManagement.UserState userState = Renlerio.MPC.Common.StateManagement.UserState.Get(true);
        Renlerio.MPC.Common.StateManagement.CompatEngineGraph graph = userState.CompatEngineGraph;

        // A null or empty Id selects the root configuration; any other value is passed to the
        // graph lookup unchanged.
        Renlerio.MPC.Common.CompatEngine engine = string.IsNullOrEmpty(parameters.Id)
                                                  ? graph.GetRootCompatEngine()
                                                  : graph.GetCompatEngine(parameters.Id);


        // CategoryOptionInfo may be null, in which case fps is null and system values are left out.
        // populateConfigurationState checks the same property before adding categories.
        Renlerio.MPC.Common.IPropSheetCalc fps = engine.CategoryOptionInfo?.PropSheet;

        // StateGraphSpec is tested flag by flag with HasFlag, so a spec may combine any number of
        // sections; one that sets none of them still yields Id, GraphType and the hierarchy.
        StateGraphSpec usedSpec = parameters.UsedSpec;
        ConfigurationStateGraphBase result = createConfigurationStateGraphObject(parameters.GraphType);

        // System values need both the System flag and a property sheet, so an engine without
        // CategoryOptionInfo gets no Sys even when the flag is set.
        if (usedSpec.HasFlag(StateGraphSpec.System) && fps != null)
        {
            result.Sys = getSystemProperties(fps);
        }

        if (usedSpec.HasFlag(StateGraphSpec.ContextProperties))
        {
            result.ContextProperties = getContextProperties(userState).ToArray();
        }

        // The hierarchy is filled whatever the spec says.
        result.ConfigHierarchy = getStateGraphHierarchy(engine);

        // Runs last and is the same routine used for child configurations, so the top-level and
        // nested graphs share one layout for Id, ParentId, rules and categories.
        populateConfigurationState(result, parameters, engine);

        return result;
    }

    /// <summary>
    /// Server maps to the reduced graph; every other StateGraphType value maps to the full
    /// ConfigurationStateGraph. The same call creates nested child graphs, so they always match the
    /// parent's type.
    /// </summary>
    private static ConfigurationStateGraphBase createConfigurationStateGraphObject(StateGraphType graphType)
    {
        ConfigurationStateGraphBase result = graphType switch
        {
            StateGraphType.Server => new MinConfigurationStateGraph(),
            _ => new ConfigurationStateGraph()
        };

        return result;
    }

    /// <summary>
    /// Fills the part of a graph common to top-level and child configurations. The recursion is
    /// populateConfigurationState, then getCategories, getSelections, captureChildConfigInfo and
    /// back to populateConfigurationState for each child engine. Its depth therefore follows the
    /// depth of the engine tree.
    /// </summary>
    private static void populateConfigurationState(ConfigurationStateGraphBase result, ConfigStateGraphParameters parameters, Renlerio.MPC.Common.CompatEngine engine)
    {
        StateGraphSpec usedSpec = parameters.UsedSpec;

        result.Id = engine.Id;

        // A root configuration gets no ParentId from this routine; only a child looks its parent
        // up through the engine graph.
        if (engine.IsChildConfig)
        {
            result.ParentId = engine.Graph.GetParentCompatEngine(engine).Id;
        }

        // The graph type is stored as its enum name, such as "Server".
        result.GraphType = parameters.GraphType.ToString();

        if (usedSpec.HasFlag(StateGraphSpec.Rules))
        {
            result.Rules = getRules(engine, parameters).ToArray();
        }

        // getCategories reads CategoryOptionInfo without a null check, so this guard must stay in
        // front of it.
        if (usedSpec.HasFlag(StateGraphSpec.Categories) && engine.CategoryOptionInfo != null)
        {
            result.Categories = getCategories(engine, parameters).ToArray();
        }
    }

    /// <summary>
    /// RootId always names the root configuration, while the node tree starts at the engine passed
    /// in. When GetStateGraph was given a child's Id, the tree covers only that child and its
    /// descendants, and its first node has no ParentId.
    /// </summary>
    private static StateGraphHierarchy getStateGraphHierarchy(Renlerio.MPC.Common.CompatEngine engine)
    {
        StateGraphHierarchy result = new StateGraphHierarchy()
        {
            RootId = engine.GetRootConfig().Id,
            Config = getConfigNode(engine)
        };

        return result;
    }

    /// <summary>
    /// Builds one node and recurses into every configurable selection of the engine. A null engine,
    /// or one without CategoryOptionInfo, gives a node with Exists false and only its parent links,
    /// which ends the recursion there. ParentSelectionId uses the same "O" prefix as selection
    /// ClientIds in getSelections, so the two can be matched. For example, a selection with client
    /// id 12 under engine R yields a child node with ParentId R.Id and ParentSelectionId "O12".
    /// </summary>
    private static StateGraphHierarchyNode getConfigNode(Renlerio.MPC.Common.CompatEngine engine,
                                                         Renlerio.MPC.Common.CompatEngine parentEngine = null,
                                                         Renlerio.MPC.Common.ConfigurableSelection csel = null)
    {
        StateGraphHierarchyNode result = engine?.CategoryOptionInfo == null
                                       ? new StateGraphHierarchyNode()
                                       {
                                           Exists = false,
                                           ParentId = parentEngine?.Id,
                                           ParentSelectionId = csel is null ? null : "O" + csel.ClientId
                                       }
                                       : new StateGraphHierarchyNode()
                                       {
                                           Id = engine.Id,
                                           Exists = true,
                                           SeriesId = engine.SeriesId,
                                           ModelId = engine.ModelId,
                                           ParentId = parentEngine?.Id,
                                           ParentSelectionId = csel is null ? null : "O" + csel.ClientId,
                                           ChildConfigs = engine.CategoryOptionInfo.EnumConfigurableSelections()
                                                                .Select(x => getConfigNode(x.ChildEngine, engine, x)).ToArray()
                                       };

        return result;
    }

    /// <summary>
    /// Reads each system value from the property sheet with the typed generic getter.
    /// PublishSetGuid is parsed with new Guid(string), so that property must hold a GUID in string
    /// form. The four date values are converted with ToUniversalTime, which treats an Unspecified
    /// DateTime as local time.
    /// </summary>
    private static StateGraphSys getSystemProperties(Renlerio.MPC.Common.IPropSheetCalc fps)
    {
        StateGraphSys result = new StateGraphSys()
        {
            TotalPrice = fps.GetSystemProperty<decimal>(Renlerio.MPC.Common.SystemProperty.totalprice),
            UserId = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.userid),
            UserCulture = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.userculture),
            UserLanguage = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.userlanguage),
            SeriesId = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.seriesid),
            SeriesDesc = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.seriesdesc),
            ModelId = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.modelid),
            ModelDesc = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.modeldesc),
            Nomenclature = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.nomenclature),
            HeaderType = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.headertype),
            AutoConfigHeaderType = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.autoconfigheadertype),
            HeaderId = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.headerid),
            ConfigNo = fps.GetSystemProperty<int>(Renlerio.MPC.Common.SystemProperty.configno),
            NewConfigNo = fps.GetSystemProperty<int>(Renlerio.MPC.Common.SystemProperty.newconfigno),
            NestedConfigNo = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.nestedconfigno),
            PortalUserId = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.portaluserid),
            PortalCompanyId = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.portalcompanyid),
            HostSystem = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.hostsystem),
            OrgName = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.orgname),
            PublishSetId = fps.GetSystemProperty<int>(Renlerio.MPC.Common.SystemProperty.publishsetid),
            PublishSetGuid = new Guid(fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.publishsetguid)),
            PublishSetName = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.publishsetname),
            ConfigCreatedOn = fps.GetSystemProperty<DateTime>(Renlerio.MPC.Common.SystemProperty.configcreatedon).ToUniversalTime(),
            ConfigModifiedOn = fps.GetSystemProperty<DateTime>(Renlerio.MPC.Common.SystemProperty.configmodifiedon).ToUniversalTime(),
            ConfigUpdatedOn = fps.GetSystemProperty<DateTime>(Renlerio.MPC.Common.SystemProperty.configupdatedon).ToUniversalTime(),
            ConfigEffectiveOn = fps.GetSystemProperty<DateTime>(Renlerio.MPC.Common.SystemProperty.configeffectiveon).ToUniversalTime(),
            ConfigRevision = fps.GetSystemProperty<int>(Renlerio.MPC.Common.SystemProperty.configrevision),
            DocumentRevision = fps.GetSystemProperty<int>(Renlerio.MPC.Common.SystemProperty.documentrevision),
            HasErrors = fps.GetSystemProperty<bool>(Renlerio.MPC.Common.SystemProperty.haserrors),
            RenlerioUrl = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.renleriourl),
            HostSystemUrl = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.hostsystemurl),
            ConfigPriceListId = fps.GetSystemProperty<int>(Renlerio.MPC.Common.SystemProperty.configpricelistid),
            IsDraft = fps.GetSystemProperty<bool>(Renlerio.MPC.Common.SystemProperty.isdraft),
            IsChildConfig = fps.GetSystemProperty<bool>(Renlerio.MPC.Common.SystemProperty.ischildconfig),
            IsUserInteractive = fps.GetSystemProperty<bool>(Renlerio.MPC.Common.SystemProperty.isuserinteractive),
            EnvironmentName = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.environmentname),
            ParentCategoryId = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.parentcategoryid),
            ParentOptionId = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.parentoptionid),
            ModelVariantId = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.modelvariantid),
            ModelVariantDesc = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.modelvariantdesc),
            IsBaseModel = fps.GetSystemProperty<bool>(Renlerio.MPC.Common.SystemProperty.isbasemodel),
            ConfigDepth = fps.GetSystemProperty<int>(Renlerio.MPC.Common.SystemProperty.configdepth),
            Currency = fps.GetSystemProperty<string>(Renlerio.MPC.Common.SystemProperty.currency),
            LockState = fps.GetSystemProperty<int>(Renlerio.MPC.Common.SystemProperty.lockstate)
        };

        return result;
    }

    /// <summary>
    /// Yields one property per context variable, in the order EnumContextVariables returns them; an
    /// empty context gives an empty array.
    /// </summary>
    private static IEnumerable<StateGraphContextProperty> getContextProperties(Renlerio.MPC.Common.StateManagement.UserState userState)
    {
        foreach ((string id, string value) in userState.ConfigContext.EnumContextVariables())
        {
            StateGraphContextProperty prop = new StateGraphContextProperty()
            {
                Id = id,
                Value = value
            };

            yield return prop;
        }
    }

    /// <summary>
    /// Both branches walk EnumRules in the same order. Server rules carry the rule State, while
    /// full rules come from ToStateGraphRule with no message, carrying Behavior and IsRuleFlag in
    /// place of State.
    /// </summary>
    private static IEnumerable<StateGraphRuleBase> getRules(Renlerio.MPC.Common.CompatEngine engine,
                                                            ConfigStateGraphParameters parameters)
    {
        if (parameters.GraphType == StateGraphType.Server)
        {
            foreach (Renlerio.MPC.Common.Rules.UserRule userRule in engine.EnumRules())
            {
                MinStateGraphRule result = new MinStateGraphRule()
                {
                    Id = userRule.Id,
                    Type = userRule.RawType,
                    State = userRule.State
                };

                yield return result;
            }
        }
        else
        {
            foreach (Renlerio.MPC.Common.Rules.UserRule userRule in engine.EnumRules())
            {
                yield return ToStateGraphRule(userRule);
            }
        }
    }

    /// <summary>
    /// GetRuleMessage runs only when includeMessage is true; the state graph path never passes it,
    /// so messages appear only for other callers of this extension. Behavior is stored as the enum
    /// name.
    /// </summary>
    internal static StateGraphRule ToStateGraphRule(this Renlerio.MPC.Common.Rules.UserRule rule, bool includeMessage = false)
    {
        StateGraphRule result = new StateGraphRule()
        {
            Id = rule.Id,
            Type = rule.RawType,
            Behavior = rule.RuleBehavior.ToString(),
            Message = includeMessage ? rule.GetRuleMessage() : null,
            IsRuleFlag = rule.IsRuleFlag
        };

        return result;
    }

    /// <summary>
    /// Copies a tracked change into its contract form. The category ids stay null when the affected
    /// option has no category, and PropId stays null when no property is involved.
    /// </summary>
    internal static StateGraphConfigChange ToStateGraphConfigChange(this Renlerio.MPC.Common.TrackedRuleChange trackedConfigChange)
    {
        StateGraphConfigChange result = new StateGraphConfigChange();

        result.CatId = trackedConfigChange.AffectedOption.Category?.Id;
        result.CatClientId = trackedConfigChange.AffectedOption.Category?.ClientId;
        result.OptId = trackedConfigChange.AffectedOption.Id;
        result.OptClientId = trackedConfigChange.AffectedOption.ClientId;
        // Both enums are converted by member name with Enum.Parse, not by numeric value. Every
        // member name of the source enums must therefore exist in TrackedChangeType and
        // TrackedChangeTarget, or Enum.Parse throws ArgumentException.
        result.ChangeType = (TrackedChangeType)Enum.Parse(typeof(TrackedChangeType), trackedConfigChange.ChangeType.ToString());
        result.ChangeTarget = (TrackedChangeTarget)Enum.Parse(typeof(TrackedChangeTarget), trackedConfigChange.ChangeTarget.ToString());
        result.PropId = trackedConfigChange.AffectedProperty?.Id;
        result.Value = trackedConfigChange.Value;

        return result;
    }

    private static IEnumerable<StateGraphCategoryBase> getCategories(Renlerio.MPC.Common.CompatEngine engine,
                                                                     ConfigStateGraphParameters parameters)
    {
        StateGraphSpec usedSpec = parameters.UsedSpec;
        bool includePropDefns = usedSpec.HasFlag(StateGraphSpec.PropDefns);
        bool includeSelections = usedSpec.HasFlag(StateGraphSpec.Selections);
        bool includeOptions = usedSpec.HasFlag(StateGraphSpec.Options);
        // Paging info is created only when options are requested; a missing DefaultPagingInfo is
        // replaced by a new StateGraphPagingInfo with its default values. getOptions only reads
        // this object, so all categories can share it.
        StateGraphPagingInfo pagingInfo = includeOptions ? parameters.DefaultPagingInfo ?? new StateGraphPagingInfo() : null;

        // CategoryOptionInfo is known to be non-null here because populateConfigurationState
        // checks it before calling.
        Renlerio.MPC.Common.IPropSheetCalc fps = engine.CategoryOptionInfo.PropSheet;

        if (parameters.GraphType == StateGraphType.Server)
        {
            // Static property values (Props) are filled for every category whatever the flags say;
            // PropDefns, Selections and Options become null when their flag is missing.
            foreach (Renlerio.MPC.Common.UserCategory cat in engine.CategoryOptionInfo.EnumAllCategories())
            {
                MinStateGraphCategory result = new MinStateGraphCategory()
                {
                    Id = cat.Id,
                    ClientId = cat.ClientId,
                    Desc = cat.Description,
                    SeqNo = cat.SeqNo,
                    RuntimeType = cat.RuntimeType.ToString(),
                    Props = getStaticProperties(cat, fps, parameters).ToArray(),
                    PropDefns = includePropDefns ? getPropDefinitions(cat, fps, parameters).ToArray() : null,
                    Selections = includeSelections ? getSelections(cat, fps, parameters).ToArray() : null,
                    Options = includeOptions ? getOptions(cat, pagingInfo, engine, parameters).ToArray() : null
                };

                yield return result;
            }
        }
        else
        {
            foreach (Renlerio.MPC.Common.UserCategory cat in engine.CategoryOptionInfo.EnumAllCategories())
            {
                // The full category adds selection mode, count and state on top of the reduced
                // one. SelMode, DisplayState and RuntimeType are stored as enum names.
                StateGraphCategory result = new StateGraphCategory()
                {
                    Id = cat.Id,
                    ClientId = cat.ClientId,
                    Desc = cat.Description,
                    SeqNo = cat.SeqNo,
                    SuperCatId = cat.SuperCategory.Id,
                    SelMode = cat.Selections.Selectability.ToString(),
                    SelCount = cat.SelCount,
                    DisplayState = cat.DisplayState.ToString(),
                    RuntimeType = cat.RuntimeType.ToString(),
                    IsExcluded = cat.Excluded,
                    IsRequired = cat.Required,
                    IsError = cat.Error,
                    IsMetaCategory = cat.IsMetaCategory,
                    Props = getStaticProperties(cat, fps, parameters).ToArray(),
                    PropDefns = includePropDefns ? getPropDefinitions(cat, fps, parameters).ToArray() : null,
                    Selections = includeSelections ? getSelections(cat, fps, parameters).ToArray() : null,
                    Options = includeOptions ? getOptions(cat, pagingInfo, engine, parameters).ToArray() : null
                };

                yield return result;
            }
        }
    }

    /// <summary>
    /// Lists every property of the category, static or not, sorted by SeqNo. Source is whatever
    /// GetPropSource reports for the property's sheet row.
    /// </summary>
    private static IEnumerable<StateGraphPropDefnBase> getPropDefinitions(Renlerio.MPC.Common.UserCategory cat,
                                                                          Renlerio.MPC.Common.IPropSheetCalc fps,
                                                                          ConfigStateGraphParameters parameters)
    {
        if (parameters.GraphType == StateGraphType.Server)
        {
            foreach (Renlerio.MPC.Common.UserProperty prop in cat.EnumProperties().OrderBy(p => p.SeqNo))
            {
                MinStateGraphPropDefn result = new MinStateGraphPropDefn()
                {
                    Id = prop.Id,
                    ClientId = prop.ClientId,
                    DataType = prop.DataType.ToString(),
                    Label = prop.Label,
                    SeqNo = prop.SeqNo,
                    Source = fps.GetPropSource(prop.Row)
                };

                yield return result;
            }
        }
        else
        {
            foreach (Renlerio.MPC.Common.UserProperty prop in cat.EnumProperties().OrderBy(p => p.SeqNo))
            {
                // IsHidden comes from the Hide flag on the sheet row, so it describes the property
                // as a whole. IsNullable is true only for the BlankIsNull nullability; every other
                // setting gives false.
                StateGraphPropDefn result = new StateGraphPropDefn()
                {
                    Id = prop.Id,
                    ClientId = prop.ClientId,
                    DataType = prop.DataType.ToString(),
                    Label = prop.Label,
                    SeqNo = prop.SeqNo,
                    Source = fps.GetPropSource(prop.Row),
                    IsRequired = prop.IsRequired,
                    IsHidden = fps.HasFlag(prop.Row, Renlerio.MPC.Common.PropSheetFlag.Hide),
                    IsEditable = prop.IsEditable,
                    IsNullable = prop.Nullability == Renlerio.MPC.Common.StateManagement.PropertyNullability.BlankIsNull,
                    IsStatic = prop.IsStatic

                };

                yield return result;
            }
        }
    }

    /// <summary>
    /// Selections come in EnumSelections order. ClientId gets the "O" prefix used by getConfigNode.
    /// RecordId is filled only in LineItem categories and is null elsewhere. SeqNo is taken from
    /// the selection's Option, not from the selection.
    /// </summary>
    private static IEnumerable<StateGraphSelectionBase> getSelections(Renlerio.MPC.Common.UserCategory cat,
                                                                      Renlerio.MPC.Common.IPropSheetCalc fps,
                                                                      ConfigStateGraphParameters parameters)
    {
        if (parameters.GraphType == StateGraphType.Server)
        {
            foreach (Renlerio.MPC.Common.Selection sel in cat.EnumSelections())
            {
                MinStateGraphSelection result = new MinStateGraphSelection()
                {
                    Id = sel.Id,
                    ClientId = "O" + sel.ClientId,
                    RecordId = cat.BomInfo.Usage == Renlerio.MPC.Common.StateManagement.CategoryUsage.LineItem ? sel.RecordId : null,
                    Desc = sel.Description,
                    SeqNo = sel.Option.SeqNo,
                    Props = getSelectionProperties(sel, fps, parameters).ToArray()
                };

                // Runs after construction because it sets further fields on the same object and
                // may attach a whole nested graph.
                captureChildConfigInfo(result, sel, parameters);

                yield return result;
            }
        }
        else
        {
            foreach (Renlerio.MPC.Common.Selection sel in cat.EnumSelections())
            {
                // The full selection adds descriptive and state fields; its option flags come from
                // sel.Option, while DisplayState comes from the selection itself.
                StateGraphSelection result = new StateGraphSelection()
                {
                    Id = sel.Id,
                    ClientId = "O" + sel.ClientId,
                    RecordId = cat.BomInfo.Usage == Renlerio.MPC.Common.StateManagement.CategoryUsage.LineItem ? sel.RecordId : null,
                    Desc = sel.Description,
                    SeqNo = sel.Option.SeqNo,
                    LongDesc = sel.LongDescription,
                    SubCatId = sel.SubCategory.Id,
                    InstanceId = sel.InstanceId,
                    DisplayState = sel.DisplayState.ToString(),
                    IsStandard = sel.Option.IsStandard,
                    IsExcluded = sel.Option.Excluded,
                    IsRequired = sel.Option.Required,
                    IsError = sel.Option.Error,
                    Props = getSelectionProperties(sel, fps, parameters).ToArray()
                };

                captureChildConfigInfo(result, sel, parameters);

                yield return result;
            }
        }
    }

    /// <summary>
    /// A selection that is not a ConfigurableSelection is left exactly as constructed. A
    /// configurable one with no child configuration only gets IsConfigurable. One with a child also
    /// gets the child engine's Id and a nested graph, built with the same parameters and graph
    /// type.
    /// </summary>
    private static void captureChildConfigInfo(StateGraphSelectionBase result,
                                               Renlerio.MPC.Common.Selection sel,
                                               ConfigStateGraphParameters parameters)
    {
        if (sel is not Renlerio.MPC.Common.ConfigurableSelection csel)
        {
            return;
        }

        result.IsConfigurable = true;

        if (!csel.HasChildConfig)
        {
            return;
        }

        result.ChildConfigEngineId = csel.ChildEngine.Id;

        ConfigurationStateGraphBase childConfig = createConfigurationStateGraphObject(parameters.GraphType);
        // The nested graph goes through the same rule and category logic, so its own configurable
        // selections can nest graphs further down.
        populateConfigurationState(childConfig, parameters, csel.ChildEngine);

        result.ChildConfig = childConfig;
    }

    /// <summary>
    /// Covers only static properties. Their values are read from the fixed sheet column COL for
    /// every category, while selection properties use each selection's own column. ClientId is null
    /// because no selection control is involved. The full branch adds hidden, read-only,
    /// overridable and error markers, and List is always null here.
    /// </summary>
    private static IEnumerable<StateGraphPropBase> getStaticProperties(Renlerio.MPC.Common.UserCategory cat,
                                                                       Renlerio.MPC.Common.IPropSheetCalc fps,
                                                                       ConfigStateGraphParameters parameters)
    {
        if (parameters.GraphType == StateGraphType.Server)
        {
            foreach (Renlerio.MPC.Common.UserProperty prop in cat.EnumProperties().Where(p => p.IsStatic))
            {
                const int COL = 3;
                object val = fps.GetPropValue(prop.Row, COL);

                // A sheet error value is replaced by its ToString text, so Value holds either the
                // raw cell value or that text. The Server branch keeps no separate error marker.
                if (fps.IsPropSheetError(val))
                {
                    val = val.ToString();
                }

                MinStateGraphProp result = new MinStateGraphProp()
                {
                    Id = prop.Id,
                    ClientId = null,
                    PropClientId = prop.ClientId,
                    Value = val,
                    FormattedValue = fps.GetPropValueFormatted(prop.Row, COL)
                };

                // Bounds are set only for rows flagged SrcRange, and each side only when it is
                // constrained; an unbounded side leaves Min or Max at the object's default. The
                // null argument asks for the category-level range.
                if (fps.HasFlag(prop.Row, Renlerio.MPC.Common.PropSheetFlag.SrcRange))
                {
                    Renlerio.Core.Utility.NumericRange<double> range = cat.GetRange(prop, null);

                    if (range.GetMinConstraint().IsConstrained)
                    {
                        result.Min = range.Min.GetValueOrDefault();
                    }

                    if (range.GetMaxConstraint().IsConstrained)
                    {
                        result.Max = range.Max.GetValueOrDefault();
                    }
                }

                yield return result;
            }
        }
        else
        {
            foreach (Renlerio.MPC.Common.UserProperty prop in cat.EnumProperties().Where(p => p.IsStatic))
            {
                const int COL = 3;

                object runtimeValue = fps.GetPropValue(prop.Row, COL);
                bool isError = false;

                // Unlike the Server branch, the full branch records the error in IsErrorValue as
                // well as converting the value to text.
                if (fps.IsPropSheetError(runtimeValue))
                {
                    runtimeValue = runtimeValue.ToString();
                    isError = true;
                }

                StateGraphProp result = new StateGraphProp()
                {
                    Id = prop.Id,
                    ClientId = null,
                    PropClientId = prop.ClientId,
                    List = null,
                    Value = runtimeValue,
                    FormattedValue = fps.GetPropValueFormatted(prop.Row, COL),
                    IsHidden = fps.IsHidden(prop.Row, COL),
                    IsReadOnly = fps.IsReadOnly(prop.Row, COL),
                    IsOverridable = fps.HasFlag(prop.Row, Renlerio.MPC.Common.PropSheetFlag.Overridable),
                    IsErrorValue = isError
                };

                if (fps.HasFlag(prop.Row, Renlerio.MPC.Common.PropSheetFlag.SrcRange))
                {
                    Renlerio.Core.Utility.NumericRange<double> range = cat.GetRange(prop, null);

                    if (range.GetMinConstraint().IsConstrained)
                    {
                        result.Min = range.Min.GetValueOrDefault();
                    }

                    if (range.GetMaxConstraint().IsConstrained)
                    {
                        result.Max = range.Max.GetValueOrDefault();
                    }
                }

                yield return result;
            }
        }
    }

    /// <summary>
    /// Covers the non-static properties of the selection's category. Values, formatting and hidden
    /// or read-only state are read from the selection's column sel.Col, so two selections of one
    /// category read different cells of the same row. The range is computed for this selection, and
    /// only the full branch attaches the list values.
    /// </summary>
    private static IEnumerable<StateGraphPropBase> getSelectionProperties(Renlerio.MPC.Common.Selection sel,
                                                                          Renlerio.MPC.Common.IPropSheetCalc fps,
                                                                          ConfigStateGraphParameters parameters)
    {
        if (parameters.GraphType == StateGraphType.Server)
        {
            foreach (Renlerio.MPC.Common.UserProperty prop in sel.Category.EnumProperties().Where(p => !p.IsStatic))
            {
                int col = sel.Col;
                object val = fps.GetPropValue(prop.Row, col);

                if (fps.IsPropSheetError(val))
                {
                    val = val.ToString();
                }

                MinStateGraphProp result = new MinStateGraphProp()
                {
                    Id = prop.Id,
                    ClientId = fps.GetClientPropertyControlId(sel, prop.Row),
                    PropClientId = prop.ClientId,
                    Value = val,
                    FormattedValue = fps.GetPropValueFormatted(prop.Row, col)
                };

                if (fps.HasFlag(prop.Row, Renlerio.MPC.Common.PropSheetFlag.SrcRange))
                {
                    Renlerio.Core.Utility.NumericRange<double> range = sel.Category.GetRange(prop, sel);

                    if (range.GetMinConstraint().IsConstrained)
                    {
                        result.Min = range.Min.GetValueOrDefault();
                    }

                    if (range.GetMaxConstraint().IsConstrained)
                    {
                        result.Max = range.Max.GetValueOrDefault();
                    }
                }

                yield return result;
            }
        }
        else
        {
            foreach (Renlerio.MPC.Common.UserProperty prop in sel.Category.EnumProperties().Where(p => !p.IsStatic))
            {
                int col = sel.Col;
                object runtimeValue = fps.GetPropValue(prop.Row, col);
                bool isError = false;

                if (fps.IsPropSheetError(runtimeValue))
                {
                    runtimeValue = runtimeValue.ToString();
                    isError = true;
                }

                // ClientId identifies this selection's control for the property, while
                // PropClientId identifies the property alone.
                StateGraphProp result = new StateGraphProp()
                {
                    Id = prop.Id,
                    ClientId = fps.GetClientPropertyControlId(sel, prop.Row),
                    PropClientId = prop.ClientId,
                    List = getPropList(fps, sel, prop),
                    Value = runtimeValue,
                    FormattedValue = fps.GetPropValueFormatted(prop.Row, col),
                    IsHidden = fps.IsHidden(prop.Row, col),
                    IsReadOnly = fps.IsReadOnly(prop.Row, col),
                    IsOverridable = fps.HasFlag(prop.Row, Renlerio.MPC.Common.PropSheetFlag.Overridable),
                    IsErrorValue = isError
                };

                if (fps.HasFlag(prop.Row, Renlerio.MPC.Common.PropSheetFlag.SrcRange))
                {
                    Renlerio.Core.Utility.NumericRange<double> range = sel.Category.GetRange(prop, sel);

                    if (range.GetMinConstraint().IsConstrained)
                    {
                        result.Min = range.Min.GetValueOrDefault();
                    }

                    if (range.GetMaxConstraint().IsConstrained)
                    {
                        result.Max = range.Max.GetValueOrDefault();
                    }
                }

                yield return result;
            }
        }
    }

    /// <summary>
    /// Returns a list only when the property's source is exactly "List", compared with
    /// case-sensitive string equality; any other source gives null. The values are computed for the
    /// given selection, and RowCount always equals the number of values returned.
    /// </summary>
    private static StateGraphList getPropList(Renlerio.MPC.Common.IPropSheetCalc fps, Renlerio.MPC.Common.Selection sel, Renlerio.MPC.Common.UserProperty prop)
    {
        if (fps.GetPropSource(prop.Row) != "List")
        {
            return null;
        }

        Renlerio.MPC.Common.UserList list = sel.Category.GetListByRow(prop.Row);
        string[] listValues = list.GetListValues(sel);
        StateGraphList result = new StateGraphList()
        {
            Id = list.Id,
            Type = list.Type.ToString(),
            RowCount = listValues.Length,
            Values = listValues
        };

        return result;
    }

    /// <summary>
    /// Picker rows come from the list picker when IncludeListPickerData is set, otherwise from the
    /// option picker when IncludeOptionPickerData is set, otherwise from an empty array. The
    /// auto-map props are computed only when one of those flags is set. Categories whose selection
    /// count is over the limit take the paged branch; all others yield every visible row.
    /// </summary>
    private static IEnumerable<StateGraphOptionBase> getOptions(Renlerio.MPC.Common.UserCategory cat,
                                                                StateGraphPagingInfo pagingInfo,
                                                                Renlerio.MPC.Common.CompatEngine engine,
                                                                ConfigStateGraphParameters parameters)
    {
        Renlerio.MPC.Common.RuntimeCategoryAutoMapProps runtimeAutoMapPropsBestMatch = null;

        if (parameters.IncludeListPickerData || parameters.IncludeOptionPickerData)
        {
            runtimeAutoMapPropsBestMatch = Renlerio.MPC.Common.RuntimeCategoryAutoMapProps.GetRuntimeCategoryAutoMapProps(engine.CategoryOptionInfo, cat);
        }

        Renlerio.MPC.Common.Picker.PickerClientRow[] pickerClientRows =
            parameters.IncludeListPickerData
            ? cat.EnumListPickerCaches(runtimeAutoMapPropsBestMatch).ToArray()
            : parameters.IncludeOptionPickerData
            ? cat.EnumOptionPickerCaches(runtimeAutoMapPropsBestMatch).ToArray()
            : Array.Empty<Renlerio.MPC.Common.Picker.PickerClientRow>();

        // rowcount comes from the category, not from pickerClientRows, and is used only to end the
        // placeholder loop below.
        if (cat.SelectionCountIsOverLimit)
        {
            int rowcount = cat.GetRowCount();
            int page = 1;
            int index = 0;
            // The image column index is found once, from the first row, and then applied to every
            // row, so the rows are expected to share one column layout.
            int imageColIdx = pickerClientRows.FirstOrDefault()?.Columns.FindIndex(0, c => c.IsImageColumn) ?? -1;

            // With columns image, text, image, the first search gives 0 and the second, starting
            // at 1, gives 2. If no image column follows the first one, the result is -1 and no
            // image data is sent. With a single column the index stays 0.
            if (imageColIdx == 0 && pickerClientRows.FirstOrDefault()?.Columns.Count() > 1)
            {
                // Skip the first column - (blank column index = 0)
                imageColIdx = pickerClientRows.FirstOrDefault()?.Columns.FindIndex(1, c => c.IsImageColumn) ?? -1;
            }

            int displayedCount = 0;

            for (int i = 0; i < pickerClientRows.Length; i++)
            {
                Renlerio.MPC.Common.Picker.PickerClientRow pickerClientRow = pickerClientRows[i];

                // Hidden rows are dropped before the paging check, so they neither advance index
                // nor take a place on a page.
                if (parameters.HideUnselectableOptions && pickerClientRow.DisplayState == Renlerio.MPC.Common.ClientDisplayState.Hidden)
                {
                    continue;
                }

                // Only the sign of PageIndex is read, to choose between the two checks below;
                // PageSize is used as a divisor, so it must be non-zero whenever pagingInfo is
                // set.
                if (pagingInfo != null)
                {
                    // Zero-based trace with PageSize 2: page 1 skips the first two visible rows
                    // (index becomes 2), then yields the next two. page becomes 2, the check 2/2 <
                    // 2 skips two more rows (index becomes 4), and the following two are yielded.
                    // Skipped and yielded pages alternate, starting with a skipped one.
                    if (pageIndexIsZeroIndexBased(pagingInfo))
                    {
                        if (index / pagingInfo.PageSize < page)
                        {
                            index++;
                            continue;
                        }
                    }
                    else // PageIndex is 1-based
                    {
                        // One-based trace with PageSize 2: on page 1, 0/2+1 < 1 is false, so the
                        // first two visible rows are yielded. On page 2 two rows are skipped until
                        // index reaches 2, then two are yielded. Pages alternate again, this time
                        // starting with a yielded one.
                        if (index / pagingInfo.PageSize + 1 < page)
                        {
                            index++;
                            continue;
                        }
                    }
                }

                // Counts rows yielded on the current page; reaching PageSize moves page on, which
                // turns the skip check above back on.
                displayedCount++;

                // RowKey is the row's position in pickerClientRows, counting hidden and skipped
                // rows, so keys in the output can have gaps. Desc is the display value of the
                // first column that is neither hidden nor an image column, or null if there is
                // none.
                StateGraphOption result = new StateGraphOption()
                {
                    RowKey = i,                  
                    IsPlaceholder = false,
                    Id = pickerClientRow.OptionId,
                    OptRecordId = getRecordId(cat, pickerClientRow),
                    Desc = pickerClientRow.Columns.Where(x => !x.Hidden && !x.IsImageColumn).FirstOrDefault()?.DisplayValue,
                    DisplayState = pickerClientRow.DisplayState.ToString(),
                    IsStandard = pickerClientRow.IsStandard,
                    IsExcluded = pickerClientRow.IsExcluded,
                    IsRequired = pickerClientRow.IsRequired,
                    IsError = pickerClientRow.Error,
                    ImageData = (imageColIdx >= 0 ? pickerClientRow.Columns[imageColIdx].DisplayValue : null),
                    Columns = pickerClientRow.Columns.Select(_ => new StateGraphOptionColumn()
                    {
                        InternalName = _.InternalName,
                        OriginalDisplayName = _.OriginalDisplayName,
                        DisplayValue = _.DisplayValue,
                        OriginalValue = _.OriginalValue,
                        Hidden = _.Hidden,
                        IsKeyColumn = _.IsKeyColumn,
                        IsImageColumn = _.IsImageColumn
                    }).ToArray()
                };

                yield return result;

                if (pagingInfo != null)
                {
                    if (displayedCount >= pagingInfo.PageSize)
                    {
                        // We've displayed a full page of data;
                        // jump to the next page of data.
                        page++;
                        displayedCount = 0;
                    }
                }
            }

            // Adds placeholder options after the real rows. Each pass moves index and page on by
            // exactly one page, so the loop condition never changes and only the rowcount check
            // ends it. Trace: PageSize 2, rowcount 10, index 2 and page 2 after the rows.
            // Placeholders are yielded at index 2, 4, 6 and 8, and the loop stops once 8 + 2 >=
            // 10, giving four placeholders. With no picker rows at all, index 0 and page 1 still
            // yield at least one placeholder.
            if (pagingInfo != null)
            {
                while (index / pagingInfo.PageSize < page)
                {
                    //return an empty placeholder
                    yield return new StateGraphOption()
                    {
                        IsPlaceholder = true,
                        Desc = $"Loading more data for {cat.Id}..."
                    };

                    // The limit is checked after the placeholder is yielded, so the last
                    // placeholder is always sent before the loop stops.
                    if (index + pagingInfo.PageSize >= rowcount)
                    {
                        break;
                    }

                    index += pagingInfo.PageSize;
                    page++;
                    displayedCount = 0;
                }
            }
        }
        else
        {
            int idColIdx = pickerClientRows.FirstOrDefault()?.Columns.FindIndex(c => c.InternalName == cat.Id) ?? -1;
            int descColIdx = pickerClientRows.FirstOrDefault()?.Columns.FindIndex(c => c.InternalName == cat.Id + "_DESC") ?? -1;
            int imageColIdx = pickerClientRows.FirstOrDefault()?.Columns.FindIndex(0, c => c.IsImageColumn) ?? -1;

            if (idColIdx < 0 || descColIdx < 0)
            {
                descColIdx = pickerClientRows.FirstOrDefault()?.Columns.FindIndex(c => !c.Hidden && !c.IsImageColumn) ?? -1;
                idColIdx = pickerClientRows.FirstOrDefault()?.Columns.FindIndex(c => c.IsKeyColumn) ?? -1;
            }

            // Same image column adjustment as in the paged branch, again taken from the first row
            // only.
            if (imageColIdx == 0 && pickerClientRows.FirstOrDefault()?.Columns.Count() > 1)
            {
                // Skip the first column - (blank column index = 0)
                imageColIdx = pickerClientRows.FirstOrDefault()?.Columns.FindIndex(1, c => c.IsImageColumn) ?? -1;
            }

            // Without paging, every row that survives the hidden check is yielded, in picker
            // order, and no placeholders are added.
            for (int i = 0; i < pickerClientRows.Length; i++)
            {
                Renlerio.MPC.Common.Picker.PickerClientRow pickerClientRow = pickerClientRows[i];

                if (parameters.HideUnselectableOptions && pickerClientRow.DisplayState == Renlerio.MPC.Common.ClientDisplayState.Hidden)
                {
                    continue;
                }

                // The fields match the paged branch exactly; RowKey is again the position in
                // pickerClientRows.
                StateGraphOption result = new StateGraphOption()
                {
                    RowKey = i,
                    IsPlaceholder = false,
                    Id = pickerClientRow.OptionId,
                    OptRecordId = getRecordId(cat, pickerClientRow),
                    Desc = pickerClientRow.Columns.Where(x => !x.Hidden && !x.IsImageColumn).FirstOrDefault()?.DisplayValue,
                    DisplayState = pickerClientRow.DisplayState.ToString(),
                    IsStandard = pickerClientRow.IsStandard,
                    IsExcluded = pickerClientRow.IsExcluded,
                    IsRequired = pickerClientRow.IsRequired,
                    IsError = pickerClientRow.Error,
                    ImageData = (imageColIdx >= 0 ? pickerClientRow.Columns[imageColIdx].DisplayValue : null),
                    Columns = pickerClientRow.Columns.Select(_ => new StateGraphOptionColumn()
                    {
                        InternalName = _.InternalName,
                        OriginalDisplayName = _.OriginalDisplayName,
                        DisplayValue = _.DisplayValue,
                        OriginalValue = _.OriginalValue,
                        Hidden = _.Hidden,
                        IsKeyColumn = _.IsKeyColumn,
                        IsImageColumn = _.IsImageColumn
                    }).ToArray()
                };

                yield return result;
            }
        }
    }

    /// <summary>
    /// Returns an empty string for a negative index, such as the -1 given by a failed FindIndex; a
    /// non-negative index must lie within row.Data.
    /// </summary>
    internal static string getIdValue(int colIndex, Renlerio.MPC.Common.Picker.PickerClientRow row)
    {
        if (colIndex < 0)
        {
            return string.Empty;
        }

        return row.Data[colIndex];
    }

    /// <summary>
    /// Has the same body as getIdValue: negative gives empty, any other index reads row.Data
    /// directly.
    /// </summary>
    internal static string getDescValue(int colIndex, Renlerio.MPC.Common.Picker.PickerClientRow row)
    {
        if (colIndex < 0)
        {
            return string.Empty;
        }

        return row.Data[colIndex];
    }

    /// <summary>
    /// Zero and positive values count as zero-based; only negative values select the one-based
    /// check in getOptions.
    /// </summary>
    static bool pageIndexIsZeroIndexBased(StateGraphPagingInfo info)
    {
        return info.PageIndex >= 0;
    }

    /// <summary>
    /// The option is found by the row's Id, with null turned into an empty key, and the selection
    /// within it by the row's OptionId.
    /// </summary>
    static string getRecordId(Renlerio.MPC.Common.UserCategory cat, Renlerio.MPC.Common.Picker.PickerClientRow row)
    {
        if (cat.BomInfo.Usage == Renlerio.MPC.Common.StateManagement.CategoryUsage.LineItem)
        {
            // Within BOM usage, the record id is that of the selection made from the row; a row
            // without one gives an empty string, while other usages give null.
            return cat.GetOptionByClientId(row.Id ?? string.Empty)?.EnumSelections(s => s.Id == row.OptionId).FirstOrDefault()?.RecordId ?? string.Empty;
        }
        else
        {
            return null;
        }
    }
}
