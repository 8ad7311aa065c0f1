/*
 * Serves sales, project and generic quotations through the dynamic OData proxy. Source for query
 * and change-tracking methods is appended to the generated Resources client before compilation.
 * The configurable types are mapped to the compiled quotation header and line classes, and MSAx
 * entities become native proxy objects. Headers are read with GetExpSalesQuotation and converted
 * with GetEntityAsNativeObject. Lines are read with GetExpSalesQuotationLines and converted with
 * GetEntitiesAsNativeObject. The converted header and line list fit the Begin...ChangeTracking
 * methods, which register them with the client context as updates or inserts without calling
 * SaveChanges.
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
    /// <summary>
    /// Serves three pairs of configurable types, Quote with QuoteLines, SalesQuotation with
    /// SalesQuotationLine and ProjectQuotation with ProjectQuotationLine, which all map to the
    /// same quotation header and line entities.
    /// </summary>
    class SalesQuotationProxyDef : AxDynamicProxyDef
    {
        public override string ClientTypeName
        {
            get { return "ODataClient.Microsoft.Dynamics.DataEntities.Resources"; }
        }

        /// <summary>
        /// Each type listed here needs a case in GetEntityType; a type added to this list without
        /// one gets null from that lookup.
        /// </summary>
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes
        {
            get
            {
                return new List<MSAxConfigurableType>()
                {
                    MSAxConfigurableType.Quote,
                    MSAxConfigurableType.QuoteLines,
                    MSAxConfigurableType.SalesQuotation,
                    MSAxConfigurableType.SalesQuotationLine,
                    MSAxConfigurableType.QuotationLine,
                    MSAxConfigurableType.ProjectQuotation,
                    MSAxConfigurableType.ProjectQuotationLine
                };
            }
        }

        public override void AddExtensionMethods(Renlerio.MPC.Utilities.DynamicServiceProxy.BeforeCodeCompilationEventArgs e)
        {
            // The compile unit must be a CodeSnippetCompileUnit, because the snippet is appended
            // to its raw source and compiled with the generated client; the as cast yields null
            // for any other unit type.
            CodeSnippetCompileUnit unit = e.CodeCompileUnit as CodeSnippetCompileUnit;
            // Both queries double single quotes and treat null as empty, so quotation Q'7 in
            // company usmf filters on SalesQuotationNumber eq 'Q''7' and dataAreaId eq 'usmf'.
            // cross-company=true lets that filter reach any company. GetExpSalesQuotation yields
            // the first match or null, and the line query returns every match as a list. With
            // isExisting, the tracking methods attach objects to the named entity set in
            // auto-tracking mode, so edits become updates. Otherwise each object is added to a new
            // collection and becomes an insert; a non-matching type then throws
            // InvalidCastException.
            unit.Value += @"namespace ODataClient.Microsoft.Dynamics.DataEntities {
                                    using System;
                                    using System.Linq;
                                    using System.Collections.Generic;
                                    using global::Microsoft.OData.Client;
                                    using Renlerio.MSAx.Core;
                                    using Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions;

                                    public partial class Resources : Renlerio.MSAx.Core.Sdk.Ax7.IAx7ExtensionProxy { 
                                       public object GetExpSalesQuotation(string quotationId, string company) {
                                          return ExpSalesQuotationHeaders.AddQueryOption(""$filter"", string.Format(""SalesQuotationNumber eq '{0}' and dataAreaId eq '{1}'"", (quotationId ?? string.Empty).Replace(""'"", ""''""), (company ?? string.Empty).Replace(""'"", ""''""))).AddQueryOption(""cross-company"", ""true"").FirstOrDefault();
                                       }

                                       public object GetExpSalesQuotationLines(string quotationId, string company) {
                                          return ExpSalesQuotationLines.AddQueryOption(""$filter"", string.Format(""SalesQuotationNumber eq '{0}' and dataAreaId eq '{1}'"", (quotationId ?? string.Empty).Replace(""'"", ""''""), (company ?? string.Empty).Replace(""'"", ""''""))).AddQueryOption(""cross-company"", ""true"").ToList();                                                 
                                       }

                                       public void BeginExpSalesQuotationChangeTracking(object header, bool isExisting){
                                          if ( isExisting ){
                                             var expSalesQuotation = header as ExpSalesQuotationHeader;
                                             new DataServiceCollection<ExpSalesQuotationHeader>(this, new List<ExpSalesQuotationHeader> { expSalesQuotation }, TrackingMode.AutoChangeTracking, ""ExpSalesQuotationHeaders"", null, null);
                                             return;
                                          }

                                          DataServiceCollection<ExpSalesQuotationHeader> col = new DataServiceCollection<ExpSalesQuotationHeader>(this);
                                          col.Add((ExpSalesQuotationHeader)header);
                                       }

                                       public void BeginExpSalesQuotationLineChangeTracking(List<object> lines, bool isExisting){
                                          if ( isExisting ){
                                             new DataServiceCollection<ExpSalesQuotationLine>(this, lines.Cast<ExpSalesQuotationLine>(), TrackingMode.AutoChangeTracking, ""ExpSalesQuotationLines"", null, null);
                                             return;
                                          }

                                          DataServiceCollection<ExpSalesQuotationLine> col = new DataServiceCollection<ExpSalesQuotationLine>(this);
                                          foreach ( ExpSalesQuotationLine line in lines.Cast<ExpSalesQuotationLine>() ) {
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
                // Quote, SalesQuotation and ProjectQuotation are treated as the same entity, so a
                // change to one mapping should be made to all.
                case MSAxConfigurableType.Quote:
                case MSAxConfigurableType.SalesQuotation:
                case MSAxConfigurableType.ProjectQuotation:
                    // GetType gives null if the compiled proxy has no class of this name.
                    return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpSalesQuotationHeader");
                // QuoteLines, SalesQuotationLine, QuotationLine and ProjectQuotationLine (the line
                // types the sales line worker builds) likewise share the quotation line entity.
                case MSAxConfigurableType.QuoteLines:
                case MSAxConfigurableType.SalesQuotationLine:
                case MSAxConfigurableType.QuotationLine:
                case MSAxConfigurableType.ProjectQuotationLine:
                    return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpSalesQuotationLine");
            }
            // Configurable types outside the seven listed return null.
            return null; //unknown type
        }

        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            return null;
        }

        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            object returnObject = null;

            // An entity that already carries its native object has that object refreshed. Only
            // entities without one get a new ExpSalesQuotationHeader, whichever of the three
            // header types was configured.
            if (entity.SourceObject != null)
            {
                returnObject = DynamicEntityUtil.PopulateObjectFromDynamicEntity(entity, entity.SourceObject);
            }
            else
            {
                returnObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "ODataClient.Microsoft.Dynamics.DataEntities.ExpSalesQuotationHeader");
            }

            return returnObject;
        }

        /// <summary>
        /// Builds one object per entity in input order, so results line up with the entities and an
        /// empty input gives an empty list. The List&lt;object&gt; result is the type
        /// BeginExpSalesQuotationLineChangeTracking takes.
        /// </summary>
        public override object GetEntitiesAsNativeObject(IEnumerable<MSAxEntity> entities, Assembly dynamicProxyAssembly)
        {
            List<object> returnObject = new List<object>();

            foreach (MSAxEntity entity in entities)
            {
                object obj = null;

                if (entity.SourceObject != null)
                {
                    obj = DynamicEntityUtil.PopulateObjectFromDynamicEntity(entity, entity.SourceObject);
                }
                else
                {
                    // New objects here are always quotation lines, whichever of the four line
                    // types was configured, while GetEntityAsNativeObject builds headers.
                    obj = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "ODataClient.Microsoft.Dynamics.DataEntities.ExpSalesQuotationLine");
                }

                returnObject.Add(obj);
            }

            return returnObject;
        }
    }
}
