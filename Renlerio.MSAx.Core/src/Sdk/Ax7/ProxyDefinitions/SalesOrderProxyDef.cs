/*
 * Serves sales order headers and lines through the dynamic OData proxy. Source for query and
 * change-tracking methods is appended to the generated Resources client before compilation. The
 * SalesOrder, SalesOrderLine and OrderLine types are mapped to the compiled header and line
 * classes, and MSAx entities are turned into native proxy objects. A header from
 * GetEntityAsNativeObject and the list from GetEntitiesAsNativeObject match what the
 * Begin...ChangeTracking methods take. Those methods register objects with the client context as
 * updates or inserts. The appended snippet never calls SaveChanges itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Renlerio.MSAx.Core;
using Renlerio.MSAx.Core.Sdk.Ax7;
using Renlerio.MPC.Common.Integration.MSAx;
using System.CodeDom;
using Renlerio.MPC.Utilities.DynamicServiceProxy;

namespace Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions
{
    class SalesOrderProxyDef : AxDynamicProxyDef
    {
        public override string ClientTypeName
        {
            get { return "ODataClient.Microsoft.Dynamics.DataEntities.Resources"; }
        }

        /// <summary>
        /// Each type listed here needs a case in GetEntityType, or its lookup returns null.
        /// </summary>
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes
        {
            get
            {
                return new List<MSAxConfigurableType>()
                {
                    MSAxConfigurableType.SalesOrder,
                    MSAxConfigurableType.SalesOrderLine,
                    MSAxConfigurableType.OrderLine
                };
            }
        }

        public override void AddExtensionMethods(Renlerio.MPC.Utilities.DynamicServiceProxy.BeforeCodeCompilationEventArgs e)
        {
            // The snippet is compiled together with the generated client; because it declares
            // Resources as partial, these members join that class and can use its generated entity
            // sets.
            CodeSnippetCompileUnit unit = e.CodeCompileUnit as CodeSnippetCompileUnit;
            // Both queries double single quotes and treat null as empty, so order SO-1 in usmf
            // filters on SalesOrderNumber eq 'SO-1' and dataAreaId eq 'usmf'. cross-company=true
            // lets that filter reach any company. The header query yields the first match or null,
            // the line query every match. With isExisting, the tracking methods attach objects to
            // the named entity set in auto-tracking mode, so edits become updates. Otherwise each
            // object is added to a new collection and becomes an insert; a non-matching type then
            // throws InvalidCastException.
            unit.Value += @"namespace ODataClient.Microsoft.Dynamics.DataEntities {
                                    using System.Linq;
                                    using System.Collections.Generic;
                                    using global::Microsoft.OData.Client;

                                    public partial class Resources : Renlerio.MSAx.Core.Sdk.Ax7.IAx7ExtensionProxy { 
                                       public object GetExpSalesOrder(string salesId, string company) {
                                          return ExpSalesOrderHeaders.AddQueryOption(""$filter"", string.Format(""SalesOrderNumber eq '{0}' and dataAreaId eq '{1}'"", (salesId ?? string.Empty).Replace(""'"", ""''""), (company ?? string.Empty).Replace(""'"", ""''""))).AddQueryOption(""cross-company"", ""true"").FirstOrDefault();
                                       }

                                       public object GetExpSalesLines(string salesId, string company) {
                                          return ExpSalesOrderLines.AddQueryOption(""$filter"", string.Format(""SalesOrderNumber eq '{0}' and dataAreaId eq '{1}'"", (salesId ?? string.Empty).Replace(""'"", ""''""), (company ?? string.Empty).Replace(""'"", ""''""))).AddQueryOption(""cross-company"", ""true"").ToList();                                                 
                                       }

                                       public void BeginExpSalesOrderChangeTracking(object header, bool isExisting) {
                                          if ( isExisting ){
                                             var expSalesOrder = header as ExpSalesOrderHeader;
                                             new DataServiceCollection<ExpSalesOrderHeader>(this, new List<ExpSalesOrderHeader> { expSalesOrder }, TrackingMode.AutoChangeTracking, ""ExpSalesOrderHeaders"", null, null);
                                             return;
                                          }

                                          DataServiceCollection<ExpSalesOrderHeader> col = new DataServiceCollection<ExpSalesOrderHeader>(this);
                                          col.Add((ExpSalesOrderHeader)header);
                                       }

                                       public void BeginExpSalesOrderLineChangeTracking(List<object> lines, bool isExisting){
                                          if ( isExisting ){
                                             new DataServiceCollection<ExpSalesOrderLine>(this, lines.Cast<ExpSalesOrderLine>(), TrackingMode.AutoChangeTracking, ""ExpSalesOrderLines"", null, null);
                                             return;
                                          }

                                          DataServiceCollection<ExpSalesOrderLine> col = new DataServiceCollection<ExpSalesOrderLine>(this);
                                          foreach ( ExpSalesOrderLine line in lines.Cast<ExpSalesOrderLine>() ) {
                                             col.Add(line);
                                          }
                                       }
                                    }
                                }";
        }

        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            switch (type)
            {
                case MSAxConfigurableType.SalesOrder:
                    // GetType gives null if the compiled proxy has no class of this name, the same
                    // result as an unknown type.
                    return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpSalesOrderHeader");
                case MSAxConfigurableType.SalesOrderLine:
                // OrderLine is the line type the sales line worker builds for an order.
                case MSAxConfigurableType.OrderLine:
                    return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpSalesOrderLine");
            }
            return null; //unknown type
        }

        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            return null;
        }

        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            object returnObject = null;

            // Single entities are treated as headers. An entity that already holds a native object
            // has that object refreshed, and only entities without one get a new
            // ExpSalesOrderHeader.
            if (entity.SourceObject != null)
            {
                returnObject = DynamicEntityUtil.PopulateObjectFromDynamicEntity(entity, entity.SourceObject);
            }
            else
            {
                returnObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "ODataClient.Microsoft.Dynamics.DataEntities.ExpSalesOrderHeader");
            }

            return returnObject;
        }

        /// <summary>
        /// Converts each line entity in input order, one object per entity, so an empty input gives
        /// an empty list. The List&lt;object&gt; result matches the parameter of
        /// BeginExpSalesOrderLineChangeTracking.
        /// </summary>
        public override object GetEntitiesAsNativeObject(IEnumerable<MSAxEntity> entities, Assembly dynamicProxyAssembly)
        {
            List<object> returnObject = new List<object>();

            foreach(MSAxEntity entity in entities)
            {
                object obj = null;

                if (entity.SourceObject != null)
                {
                    obj = DynamicEntityUtil.PopulateObjectFromDynamicEntity(entity, entity.SourceObject);
                }
                else
                {
                    // Lines without a native object are built as ExpSalesOrderLine, unlike
                    // GetEntityAsNativeObject, which builds headers.
                    obj = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "ODataClient.Microsoft.Dynamics.DataEntities.ExpSalesOrderLine");
                }

                returnObject.Add(obj);
            }

            return returnObject;
        }
    }
}
