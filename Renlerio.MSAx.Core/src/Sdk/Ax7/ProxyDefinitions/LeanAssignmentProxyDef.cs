/*
 * Backs the LeanScheduleSingle and LeanScheduleGroup types with two entity sets of the generated
 * OData client: product assignments and allocation-key assignments. Code appended to the partial
 * Resources class before compilation provides filtered lookups, change-tracking starters,
 * add-for-create markers and one batch save. Changes to tracked or added objects reach the server
 * only when UpdateLeanAssignments saves every pending change on the context in one batch. After
 * compilation, GetEntityType maps each type to its entity class, and the conversion methods turn
 * MSAxEntity values back into entity objects, preferring the object they were read from.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;

namespace Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions
{
    internal class LeanAssignmentProxyDef: AxDynamicProxyDef
    {
        public override string ClientTypeName { get { return "ODataClient.Microsoft.Dynamics.DataEntities.Resources"; } }
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes {
            get {
                    return new List<MSAxConfigurableType>()
                    {
                        MSAxConfigurableType.LeanScheduleGroup,
                        MSAxConfigurableType.LeanScheduleSingle,
                    };
            }
        }

        /// <summary>
        /// The unit must be a CodeSnippetCompileUnit or the append throws. Each generated
        /// Begin...ChangeTracking method wraps its one object in a DataServiceCollection with
        /// AutoChangeTracking, bound to the named entity set. This attaches the object to this
        /// context so later property changes are recorded; the collection itself is not kept. The
        /// MarkFor...Create methods add the object as new, so the next save inserts it.
        /// </summary>
        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            var unit = e.CodeCompileUnit as CodeSnippetCompileUnit;
            // Both lookups map null to an empty string and double single quotes in every filter
            // value, query across companies and return the first match or null. The single-braced
            // Ax7Globals.GetBatchSaveOptionsText(false) is evaluated here, while the source is
            // built, and its text is pasted into the generated SaveChanges call. Doubled braces
            // become the single braces the generated code sees.
            unit.Value +=
            $@"namespace ODataClient.Microsoft.Dynamics.DataEntities {{
                                    using System.Linq;
                                    using System.Collections.Generic;
                                    using global::Microsoft.OData.Client;

                                    public partial class Resources : Renlerio.MSAx.Core.Sdk.Ax7.IAx7ExtensionProxy {{ 
                                       public object GetLeanProductAssignment(string itemId, string configId, string colorId, string sizeId, string styleId, string scheduleGroup, string workCell, string company) {{
                                          return ExpLeanProductAssignments.AddQueryOption(""$filter"", string.Format(""ItemNumber eq '{{0}}' and ProductConfigurationId eq '{{1}}' and ProductColorId eq '{{2}}' and ProductSizeId eq '{{3}}' and ProductStyleId eq '{{4}}' and LeanScheduleGroupId eq '{{5}}' and WorkCellOperationsResourceGroupId eq '{{6}}' and dataAreaId eq '{{7}}'"", (itemId ?? """").Replace(""'"", ""''""), (configId ?? """").Replace(""'"", ""''""), (colorId ?? """").Replace(""'"", ""''""), (sizeId ?? """").Replace(""'"", ""''""), (styleId ?? """").Replace(""'"", ""''""), (scheduleGroup ?? """").Replace(""'"", ""''""), (workCell ?? """").Replace(""'"", ""''""), (company ?? """").Replace(""'"", ""''""))).AddQueryOption(""cross-company"", ""true"").FirstOrDefault();
                                       }}

                                       public object GetLeanAllocationKeyAssignment(string allocKeyId, string scheduleGroup, string workCell, string company) {{
                                          return ExpLeanAllocationKeyAssignments.AddQueryOption(""$filter"", string.Format(""ProductAllocationKeyId eq '{{0}}' and LeanScheduleGroupId eq '{{1}}' and WorkCellOperationsResourceGroupId eq '{{2}}' and dataAreaId eq '{{3}}'"", (allocKeyId ?? """").Replace(""'"", ""''""), (scheduleGroup ?? """").Replace(""'"", ""''""), (workCell ?? """").Replace(""'"", ""''""), (company ?? """").Replace(""'"", ""''""))).AddQueryOption(""cross-company"", ""true"").FirstOrDefault();
                                       }}

                                       public void UpdateLeanAssignments() {{
                                          SaveChanges({Ax7Globals.GetBatchSaveOptionsText(false)});
                                       }}

                                       public void BeginExpLeanProductAssignmentsChangeTracking(object objToTrack) {{
                                          var leanProductAssignment = objToTrack as ExpLeanProductAssignment;
                                          new DataServiceCollection<ExpLeanProductAssignment>(this, new List<ExpLeanProductAssignment> {{ leanProductAssignment }}, TrackingMode.AutoChangeTracking, ""ExpLeanProductAssignments"", null, null);
                                       }}

                                       public void BeginExpLeanAllocationKeyAssignmentsChangeTracking(object objToTrack) {{
                                          var leanAllocKeyAssignment = objToTrack as ExpLeanAllocationKeyAssignment;
                                          new DataServiceCollection<ExpLeanAllocationKeyAssignment>(this, new List<ExpLeanAllocationKeyAssignment> {{ leanAllocKeyAssignment }}, TrackingMode.AutoChangeTracking, ""ExpLeanAllocationKeyAssignments"", null, null);
                                       }}

                                       public void MarkLeanProductAssignmentForCreate(object objToAdd){{
                                          AddToExpLeanProductAssignments(objToAdd as ExpLeanProductAssignment);
                                       }}

                                       public void MarkLeanAllocationKeyAssignmentForCreate(object objToAdd){{
                                          AddToExpLeanAllocationKeyAssignments(objToAdd as ExpLeanAllocationKeyAssignment);
                                       }}
                                    }}
                                }}";
        }

        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            // Only the two lean types map to an entity class: LeanScheduleSingle to the product
            // assignment and LeanScheduleGroup to the allocation-key assignment. Any other value,
            // or a name missing from the assembly, yields null.
            switch(type)
            {
                case MSAxConfigurableType.LeanScheduleSingle: return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpLeanProductAssignment");
                case MSAxConfigurableType.LeanScheduleGroup: return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpLeanAllocationKeyAssignment");
            }
            return null;
        }

        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly) {
            return null;
        }

        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            object retVal = null;
            // An entity read from the service still carries its SourceObject, which is filled in
            // place so the object the context already tracks receives the new values. Without one,
            // a new instance of the entity's ConcreteType is created by full name.
            if(entity.SourceObject != null)
                retVal = DynamicEntityUtil.PopulateObjectFromDynamicEntity(entity, entity.SourceObject);
            else
                retVal = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, entity.ConcreteType.FullName);
            return retVal;
        }

        /// <summary>
        /// Applies the same per-entity rule in input order, adding one element per entity, so an
        /// empty input gives an empty list.
        /// </summary>
        public override object GetEntitiesAsNativeObject(IEnumerable<MSAxEntity> entities, Assembly dynamicProxyAssembly)
        {
            List<object> retList = new List<object>();
            foreach (MSAxEntity e in entities)
            {
                object o = null;

                if (e.SourceObject != null)
                    o = DynamicEntityUtil.PopulateObjectFromDynamicEntity(e, e.SourceObject);
                else
                    o = DynamicEntityUtil.CreateObjectFromDynamicEntity(e, dynamicProxyAssembly,  e.ConcreteType.FullName);

                retList.Add(o);
            }
            return retList;
        }
    }
}
