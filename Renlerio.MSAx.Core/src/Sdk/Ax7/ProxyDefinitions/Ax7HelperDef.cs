/*
 * Appends C# source for a partial Resources class to a snippet compile unit. That source gives the
 * generated OData client two static helpers, which copy changed property values into new tracked
 * objects, and a method that exposes the context's entity tracker. AddExtensionMethods has to run
 * before the unit is compiled, because until then the helpers exist only as text. The remaining
 * overrides turn entities into proxy objects. An entity's attached source object is filled in
 * place; otherwise a new object is created by type name for three configurable types. This
 * definition lists no configurable types, and its type lookups return null.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Reflection;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;

namespace Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions
{
    internal class Ax7HelperDef : AxDynamicProxyDef
    {
      
        /// <summary>
        /// Every definition shown here names this same client type, so partial classes appended to
        /// one compile unit combine into a single Resources class.
        /// </summary>
        public override string ClientTypeName => "ODataClient.Microsoft.Dynamics.DataEntities.Resources";
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes
        {
            // Each call returns a new empty list, so this definition claims no configurable type.
            get { return new List<MSAxConfigurableType>(); }
        }

        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            // The cast gives null when the unit is not a snippet unit, and the append below then
            // throws NullReferenceException.
            var codeParent = e.CodeCompileUnit as CodeSnippetCompileUnit;
            // ApplyChangedProps reads every public instance property of the source's runtime type
            // and skips the two named ones. It writes a source value to the target only when that
            // value is non-null and differs from the target's, so a null never clears a value. For
            // example, source Qty 5 and target Qty 0 sets 5, while a null source Name leaves the
            // target's Name as it is. ApplyChangeTracking does nothing for a null or empty
            // sequence. Otherwise it adds each new T to a DataServiceCollection bound to the
            // context before copying, so the copied values land on an object the context already
            // tracks.
            codeParent.Value += @"namespace ODataClient.Microsoft.Dynamics.DataEntities {
                                    using System.Linq;
                                    using System.Collections.Generic;
                                    using global::Microsoft.OData.Client;
                                    using System.Reflection;
                                    using System;

                                    public partial class Resources : Renlerio.MSAx.Core.Sdk.Ax7.IAx7ExtensionProxy { 
                                       public static void ApplyChangedProps<T>(T source, T target) {
                                          var props = source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

                                          foreach ( var prop in props ) {
                                             var xValue = prop.GetValue(source);
                                             var yValue = prop.GetValue(target);

                                             if ( prop.Name.Equals(""SalesQuotationStatus"") || prop.Name.Equals(""InventoryLotId"") ){
                                                continue;
                                             }

                                             if ( xValue != null && !xValue.Equals(yValue) ) {
                                                prop.SetValue(target, xValue);
                                             }
                                          }
                                       }

                                       public static void ApplyChangeTracking<T>(IEnumerable<T> sources, Resources resources) {
                                          if ( sources != null && sources.Any() ) {
                                             DataServiceCollection<T> col = new DataServiceCollection<T>(resources);
                                             foreach ( var source in sources ) {
                                                var target = Activator.CreateInstance<T>();
                                                col.Add(target);
                                                ApplyChangedProps(source, target);
                                             }
                                          }
                                       }

                                       public EntityTracker GetEntityTracker(){
                                          return EntityTracker;
                                       }
                                    }
                                }";
        }

        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            // Returns null for every type, since this definition claims none.
            return null;
        }

        public override MSAxEntity GetFirstEntityFromResponse(object responseObject,
               Assembly dynamicProxyAssembly)
        {
            // Returns null for any response.
            return null;
        }
        
        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            object nativeObject = null;

            // An entity that carries a source object has that object filled from its values, and
            // no new object is created.
            if (entity.SourceObject != null)
            {
                nativeObject = 
                    DynamicEntityUtil.PopulateObjectFromDynamicEntity(entity,
                            entity.SourceObject);  
            }
            else
            {
                // Only three object types create a new proxy object, each by the full type name
                // given; any other type leaves the result null.
                switch (entity.ObjectType)
                {
                    case MSAxConfigurableType.UnitOfMeasureConversion:
                        nativeObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly,
                            "ODataClient.Microsoft.Dynamics.DataEntities.ExpBomVersion");
                        break;
                    case MSAxConfigurableType.UnitConversion:
                        nativeObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly,
                            "ODataClient.Microsoft.Dynamics.DataEntities.ExpBomHeader");
                        break;
                    case MSAxConfigurableType.BillOfMaterialsHeader:
                        nativeObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly,
                            "ODataClient.Microsoft.Dynamics.DataEntities.ExpBomTable");
                        break;
                }
            }

            return nativeObject;
        }
         
        public override object GetEntitiesAsNativeObject(IEnumerable<MSAxEntity> entities, 
                Assembly dynamicProxyAssembly)
        {
            // The list keeps input order and holds one slot per entity, nulls included, so its
            // count equals the input count. A null sequence throws at the foreach.
            var nativeList = new List<object>();

            foreach (var entity in entities)
            {
                object nativeObject = null;

                // This branch is the same as the first branch of GetEntityAsNativeObject, so each
                // entity gets the result a single call would give.
                if (entity.SourceObject != null)
                {
                    nativeObject =
                        DynamicEntityUtil.PopulateObjectFromDynamicEntity(entity,
                                entity.SourceObject);  
                }
                else
                {
                    nativeObject = GetEntityAsNativeObject(entity, dynamicProxyAssembly);
                }

                nativeList.Add(nativeObject);
            }

            return nativeList;
        }
    }
}
