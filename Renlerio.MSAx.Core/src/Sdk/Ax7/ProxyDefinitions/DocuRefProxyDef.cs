/*
 * Adds attachment reference operations to the generated OData client and maps DocuRef entities to
 * the ExpDocuRef proxy type. AddExtensionMethods appends a partial Resources class with a filtered
 * lookup, a batched create and a batched delete, and it must run before the snippet unit is
 * compiled. Callers then resolve the proxy type with GetEntityType and turn MSAxEntity values into
 * ExpDocuRef objects. An attached source object is filled when present; otherwise a new object is
 * created.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Reflection;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;

namespace Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions
{
    internal class DocuRefProxyDef : AxDynamicProxyDef
    {
      
        public override string ClientTypeName => "ODataClient.Microsoft.Dynamics.DataEntities.Resources";
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes
        {
            // Each call returns a new list naming only DocuRef, the one type that GetEntityType
            // and GetEntityAsNativeObject handle here.
            get { return new List<MSAxConfigurableType>() { MSAxConfigurableType.DocuRef }; }
        }

        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            // The line number goes through decimal.Parse with float style and invariant culture
            // and is written back in invariant form, so " 2.50 " becomes 2.50 in the filter; null
            // or non-numeric text throws before any request is sent. A null text argument escapes
            // to null, which string.Format writes as empty, giving ''. ToList runs the query at
            // once. The batch option text is computed when this method runs and is fixed into the
            // generated source. A unit that is not a snippet unit makes the cast null, and the
            // append then throws.
            var codeParent = e.CodeCompileUnit as CodeSnippetCompileUnit;
            // Arguments go into the filter with single quotes doubled. The line number is unquoted, so it
            // is parsed as a number. The other values sit inside single quotes, and the record type
            // is written as an enum literal. Setting cross-company to true lets the query span
            // every company, and dataAreaId in the filter narrows it back to one. CreateDocuRefs
            // adds every item as an ExpDocuRef, then saves them all in a single SaveChanges call
            // with the batch option text. An item of another type becomes null before it is added.
            // DeleteDocuRefs marks every item first and then saves once.
            codeParent.Value += @"namespace ODataClient.Microsoft.Dynamics.DataEntities {
                                    using System.Linq;
                                    using System.Collections.Generic;
                                    using global::Microsoft.OData.Client;

                                    public partial class Resources : Renlerio.MSAx.Core.Sdk.Ax7.IAx7ExtensionProxy { 
                                       public IEnumerable<object> GetDocuRefsForExpOption(string exp_linenumber, string exp_nestedlinenumber, string exp_recordid, string naturalKey, string expRefRecTypeName, string dataAreaId) {
                                          return ExpDocuRefs.AddQueryOption(""$filter"", string.Format(""Exp_linenumber eq {0} and Exp_nestedlinenumber eq '{1}' and Exp_recordid eq '{2}' and ExpRefRecNaturalKey eq '{3}' and ExpRefRecType eq Microsoft.Dynamics.DataEntities.ExpRefRecType'{4}' and dataAreaId eq '{5}'"",
                                                                               decimal.Parse(exp_linenumber, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture),
                                                                               EscapeFilterValue(exp_nestedlinenumber), EscapeFilterValue(exp_recordid), EscapeFilterValue(naturalKey), EscapeFilterValue(expRefRecTypeName), EscapeFilterValue(dataAreaId))).AddQueryOption(""cross-company"", ""true"").ToList();
                                       }

                                       private static string EscapeFilterValue(string value) {
                                          return value == null ? null : value.Replace(""'"", ""''"");
                                       }

                                       public IEnumerable<object> CreateDocuRefs(IEnumerable<object> docuRefs) {
                                          foreach (var value in docuRefs)
                                          {
                                             var docuRef = value as ExpDocuRef;
                                             AddToExpDocuRefs(docuRef);
                                          }

                                          return SaveChanges(" + Ax7Globals.GetBatchSaveOptionsText(false) + @").ToList();
                                       }

                                       public void DeleteDocuRefs(IEnumerable<object> docuRefs) {
                                          foreach (var docuRef in docuRefs)
                                          {
                                             DeleteObject(docuRef);
                                          }

                                          SaveChanges(" + Ax7Globals.GetBatchSaveOptionsText(false) + @");
                                       }
                                    }
                                }";
        }

        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            // Assembly.GetType returns null when the name is not in the compiled proxy assembly,
            // and every other configurable type falls through to null.
            switch (type)
            {
                case MSAxConfigurableType.DocuRef:
                    return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpDocuRef");
            }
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

            // An attached source object is filled from the entity's values, and no new object is
            // created.
            if (entity.SourceObject != null)
            {
                nativeObject = 
                    DynamicEntityUtil.PopulateObjectFromDynamicEntity(entity,
                            entity.SourceObject);  
            }
            else
            {
                // Only DocuRef creates an ExpDocuRef; any other object type leaves the result
                // null.
                switch (entity.ObjectType)
                {
                    case MSAxConfigurableType.DocuRef:
                        nativeObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly,
                            "ODataClient.Microsoft.Dynamics.DataEntities.ExpDocuRef");
                        break;
                }
            }

            return nativeObject;
        }
         
        public override object GetEntitiesAsNativeObject(IEnumerable<MSAxEntity> entities, 
                Assembly dynamicProxyAssembly)
        {
            // The list keeps input order and holds one slot per entity, nulls included; a null
            // sequence throws at the foreach.
            var nativeList = new List<object>();

            foreach (var entity in entities)
            {
                object nativeObject = null;

                // This branch is the same as the first branch of GetEntityAsNativeObject, so each
                // item gets the same result a single call would give.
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
