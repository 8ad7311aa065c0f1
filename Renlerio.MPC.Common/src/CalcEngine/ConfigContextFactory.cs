/*
 * Builds the calc-engine ConfigContext for one master category option by filling a
 * PropertyContextLookup with property ids and their CLR types, then wrapping it with series id,
 * publish date, a formula parse modifier and a custom function executor. Create first adds every
 * master property, using getPropertyId for the key and GetClrType for the type. It then adds
 * derived formula-side entries for runtime categories and for the ids a
 * CalcEngineContextDataService returns for the model's publish set. Fixed special keys are added
 * last.
 */
namespace Renlerio.MPC.Common.CalcEngine
{
    using Renlerio.CalcEngine;
    using Renlerio.CalcEngine.Context;
    using Renlerio.Common.Utility;
    using Renlerio.Core.Utility;
    using Renlerio.Core.Utility.Diagnostics;
    using Renlerio.MPC.Common.DAL.Interfaces;
    using Renlerio.MPC.Common.DAL.Services;
    using Renlerio.MPC.Common.StateManagement;
    using System;
    using System.Linq;

    internal static class ConfigContextFactory
    {
        private const int SinglePartId = 1, NamespaceIdIndex = 0, NameIdIndex = 1;

        internal static ConfigContext Create(MasterCategoryOptionInfo masterCategoryOptionInfo, IConfigDataAdapter dataAdapter)
        {
            Spew.WriteLine(() =>
                $"{nameof(ConfigContextFactory)}.{nameof(Create)} - called; masterCategoryOptionInfo={masterCategoryOptionInfo.ObjectInfo()},"
                + $" compatEngine={dataAdapter.ObjectInfo()}");

            // Read with null-conditionals and used only to tag the log lines below.
            var sseriesId = masterCategoryOptionInfo?.SeriesInfo?.SeriesIdentifier?.SeriesId;
            ICalcEngineContextDataService serv = new CalcEngineContextDataService();
            var properties = new PropertyContextLookup();
            var masterProperties = masterCategoryOptionInfo.EnumProperties(false, true);
            foreach (var masterProperty in masterProperties)
            {
                // MPC-namespaced ids are shortened here, so these keys can differ from
                // MasterProperty.Id.
                var pid = getPropertyId(masterProperty);
                properties[pid] = new PropertyContext { Type = GetClrType(masterProperty) };
            }

            var runtimeCategories = masterCategoryOptionInfo.EnumCategories().Where(c => c.IsRuntimeCategory);
            foreach (var runtimeCategory in runtimeCategories)
            {
                // Each runtime category yields two entries: a string-typed formula property and an
                // int-typed trigger property.
                properties[AdapterIds.MakeRuntimeCatFormulaPropId(runtimeCategory.Id)] = new PropertyContext { Type = typeof(string) };
                properties[AdapterIds.MakeRuntimeCatTriggerPropId(runtimeCategory.Id)] = new PropertyContext { Type = typeof(int) };
            }

            // Every service query is keyed by the publish-set id taken from Model; this explicit
            // cast throws at runtime if Model is not a PublishSetIdentifier.
            var catsHavingCatStateFormula = serv.GetCatStateFormulaCatIds(((Core.Mpc.DataAccess.Identifiers.PublishSetIdentifier)masterCategoryOptionInfo.Model).PublishSetId);

            Spew.WriteLine(() => $"-- [{sseriesId}] retrieved categories having category-state formula ({catsHavingCatStateFormula.Count()}):  "
                                 + string.Join(", ", catsHavingCatStateFormula.OrderBy(p => p.Item1)));

            // catId is not part of the key, so all numeric-state categories share one double entry
            // and all boolean-state ones share one bool entry. For example, two numeric categories
            // and one boolean category produce exactly the two special keys.
            foreach (var (catId, isnum) in catsHavingCatStateFormula)
            {
                if (isnum)
                {
                    properties["__CATSTATE_NUM__"] = new PropertyContext { Type = typeof(double) };
                }
                else
                {
                    properties["__CATSTATE_BOOL__"] = new PropertyContext { Type = typeof(bool) };
                }
            }

            var propsHavingPropStateFormula = serv.GetPropStateFormulaPropIds(((Core.Mpc.DataAccess.Identifiers.PublishSetIdentifier)masterCategoryOptionInfo.Model).PublishSetId);

            Spew.WriteLine(() => $"-- [{sseriesId}] retrieved properties having property-state formula ({propsHavingPropStateFormula.Count()}):  "
                                 + string.Join(", ", propsHavingPropStateFormula.OrderBy(p => p)));

            // Each property with a property-state formula gets a double-typed side property.
            foreach (var prop in propsHavingPropStateFormula)
                properties[AdapterIds.MakePropStatePropId(prop)] = new PropertyContext { Type = typeof(double) };

            var propsHavingErrorFormula = serv.GetErrorStateFormulaPropIds(((Core.Mpc.DataAccess.Identifiers.PublishSetIdentifier)masterCategoryOptionInfo.Model).PublishSetId);

            Spew.WriteLine(() => $"-- [{sseriesId}] retrieved properties having error formula ({propsHavingErrorFormula.Count()}):  "
                                 + string.Join(", ", propsHavingErrorFormula.OrderBy(p => p)));
            // Each property with an error formula gets a bool-typed side property.
            foreach (var prop in propsHavingErrorFormula)
                properties[AdapterIds.MakeErrorFormulaPropId(prop)] = new PropertyContext { Type = typeof(bool) };

            var propsHavingRuntimeList = serv.GetRuntimeListPropIds(((Core.Mpc.DataAccess.Identifiers.PublishSetIdentifier)masterCategoryOptionInfo.Model).PublishSetId);

            Spew.WriteLine(() => $"-- [{sseriesId}] retrieved properties having runtime list ({propsHavingRuntimeList.Count()}):  "
                                 + string.Join(", ", propsHavingRuntimeList.OrderBy(p => p)));
            // Each property with a runtime list gets a string-typed side property.
            foreach (var prop in propsHavingRuntimeList)
                properties[AdapterIds.MakeRuntimeListPropId(prop)] = new PropertyContext { Type = typeof(string) };

            var propsHavingNotifyEval = serv.GetNotifyEvalProps(((Core.Mpc.DataAccess.Identifiers.PublishSetIdentifier)masterCategoryOptionInfo.Model).PublishSetId);

            Spew.WriteLine(() => $"-- [{sseriesId}] retrieved NotifyEval properties ({propsHavingNotifyEval.Count()}):  "
                                 + string.Join(", ", propsHavingNotifyEval.OrderBy(p => p.Item1).Select(p => p.Item1 + ":" + p.Item2)));

            // The second tuple item is a data-type name resolved by getPropertyDotNetType. For
            // example, a name that parses to Number gives double, and an unmapped value makes
            // Create throw.
            foreach (var (prop, n1) in propsHavingNotifyEval)
            {
                var type = getPropertyDotNetType(n1);
                properties[AdapterIds.MakeNotifyEvalSidePropId(prop)] = new PropertyContext { Type = type };
            }

            var propsHavingTriggerRow = serv.GetTriggerProps(((Core.Mpc.DataAccess.Identifiers.PublishSetIdentifier)masterCategoryOptionInfo.Model).PublishSetId);

            Spew.WriteLine(() => $"-- [{sseriesId}] retrieved properties having Trigger row ({propsHavingTriggerRow.Count()}):  "
                                 + string.Join(", ", propsHavingTriggerRow.OrderBy(p => p)));
            // Each property with a Trigger row gets an int-typed side property.
            foreach (var prop in propsHavingTriggerRow)
                properties[AdapterIds.MakeTriggerSidePropId(prop)] = new PropertyContext { Type = typeof(int) };

            Spew.WriteLine(() => $"-- [{sseriesId}] adding special properties");
            // A single int entry for the parent configuration trigger, added regardless of the
            // model's contents.
            properties["__PARENTCONFIGTRIGGER__"] = new PropertyContext { Type = typeof(int) };

            // Id and PublishDate are read from the option info, and the data adapter is handed to
            // the parse modifier.
            var configContext = new ConfigContext 
            {
                Id = masterCategoryOptionInfo.SeriesInfo.SeriesIdentifier.ToString(),
                PublishDate = masterCategoryOptionInfo.EarliestValidDate,
                Properties = properties,
                FormulaParseModifier = new FormulaParseModifier(dataAdapter),
                ExternalFunctions = new CustomFunctionExecutor(),
            };
            
            Spew.WriteLine(() => $"{nameof(ConfigContextFactory)}.{nameof(Create)} - returning");
            return configContext;
        }

        private static Type getPropertyDotNetType(string propType)
        {
            // PropertyDataType.Text is passed as the default to ToEnumValue.
            var pt = propType.ToEnumValue(PropertyDataType.Text);
            switch (pt)
            {
                case PropertyDataType.Text: return typeof(string);
                case PropertyDataType.Number: return typeof(double);
                case PropertyDataType.Boolean: return typeof(bool);
            }
            // Any enum value other than Text, Number or Boolean ends here. GetClrType instead maps
            // such values to string.
            throw new ArgumentOutOfRangeException(nameof(propType), propType);
        }

        private static Type GetClrType(MasterProperty masterProperty)
        {
            Type rtype;
            switch (masterProperty.DataType)
            {
                case PropertyDataType.Boolean: rtype = typeof(bool); break;
                // A Number maps to DateTime only when the property has a format and
                // NumberFormatter treats that format as a date/time format. A Number without a
                // format gives double.
                case PropertyDataType.Number: rtype = masterProperty.HasFormat && NumberFormatter.IsDateTimeFormat(masterProperty.FormatString) ? typeof(DateTime) : typeof(double); break;
                default: rtype = typeof(string); break;
            }
            return rtype;
        }


        /// <summary>
        /// Ids split on '.' into more than one part with a first part matching "MPC" become the
        /// display string of the second part, lowercased, or the raw second part if the display
        /// string is null. For example, "MPC.A.B" is based on "A" alone, while "Other.X" and "X"
        /// are returned unchanged.
        /// </summary>
        private static string getPropertyId(MasterProperty masterProperty)
        {
            // strip namespace prefix from MPC properties

            string
                pid,
                mp = masterProperty.Id;

            // summary: namespace id can only be MPC

            const int
                SinglePartId = 1,
                NamespaceIdIndex = 0,
                NameIdIndex = 1;

            var pitems = mp.Split('.');
            if (pitems.Length > SinglePartId && pitems[NamespaceIdIndex].AreEqual("MPC"))
                pid = SystemPropertyHelper.ToDisplayString(pitems[NameIdIndex])?.ToLower() ?? pitems[NameIdIndex];
            else
                pid = mp;

            return pid;
        }

    }

}
