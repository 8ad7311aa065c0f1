/*
 * Extends a generated OData client for bills of materials and converts between MSAxEntity wrappers
 * and that client's generated classes. AddExtensionMethods appends C# source for a partial
 * Resources class before the proxy is compiled. That source adds filtered lookups for BOM
 * versions, headers and lines, plus create methods that save through the client. After
 * compilation, GetEntityType and GetEntityAsNativeObject resolve the three listed configurable
 * types to generated classes by full name. GetEntitiesAsNativeObject applies the same conversion
 * to a sequence. Neither response reader gives an entity back: one returns null and the other
 * throws.
 */
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions
{
    /// <summary>
    /// Adds BOM query and create methods to the generated Resources client and maps the BOM
    /// version, header and line entity types to their generated classes.
    /// </summary>
    internal class BomProxyDef : AxDynamicProxyDef
    {
        /// <summary>
        /// Full name of the generated client class. The namespace and class name in the appended
        /// source name this same type, so the added members join it and can reach its entity sets.
        /// </summary>
        public override string ClientTypeName => "ODataClient.Microsoft.Dynamics.DataEntities.Resources";

        /// <summary>
        /// The three types this definition handles; GetEntityType and GetEntityAsNativeObject map
        /// exactly these, and a new list is built on every read.
        /// </summary>
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes => new List<MSAxConfigurableType> { MSAxConfigurableType.BomVersion, MSAxConfigurableType.BomTable, MSAxConfigurableType.Bom };

        /// <summary>
        /// The injected CreateBom saves in stages. With no header it tracks only the version and
        /// saves it with the options text from Ax7Globals.GetBatchSaveOptionsText(true). Otherwise
        /// it saves the header first and reads the BOMId from the ExpBomHeader in the first
        /// operation of that response. It writes that BOMId onto the version and onto every element
        /// of lines, which must be a List&lt;object&gt; of BillOfMaterialsLine, then saves them
        /// together. If the response is empty or holds no header, it returns null after the header
        /// was already sent.
        /// </summary>
        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            // The cast assumes the event carries a snippet unit. The appended text is raw C#, so a
            // syntax or name error in it appears only when the proxy is compiled.
            var compileUnit = e.CodeCompileUnit as System.CodeDom.CodeSnippetCompileUnit;
            // The appended source is compiled into the same partial Resources class, so its
            // members can use the generated entity sets and SaveChanges directly. Filter values
            // are quoted by doubling single quotes, so O'Brien becomes O''Brien, and null becomes
            // an empty string.
            compileUnit.Value += @"namespace ODataClient.Microsoft.Dynamics.DataEntities {
                                    using System.Linq;
                                    using System.Collections.Generic;
                                    using global::Microsoft.OData.Client;

                                    public partial class Resources : Renlerio.MSAx.Core.Sdk.Ax7.IAx7ExtensionProxy { 
                                       public object GetActiveBomVersion(string itemId, string configId, string color, string size, string style, string siteId, string company) {
                                          System.Func<string, string> escape = v => (v ?? """").Replace(""'"", ""''"");
                                          return ExpBomVersions.AddQueryOption(""$filter"", string.Format(""ManufacturedItemNumber eq '{0}' and ProductConfigurationId eq '{1}' and ProductColorId eq '{2}' and ProductSizeId eq '{3}' and ProductStyleId eq '{4}' and ProductionSiteId eq '{5}' and dataAreaId eq '{6}'"", escape(itemId), escape(configId), escape(color), escape(size), escape(style), escape(siteId), escape(company))).AddQueryOption(""cross-company"", ""true"").FirstOrDefault();
                                       }

                                       public IEnumerable<object> CreateBomVersion(object version) {
                                          ApplyChangeTracking(new []{version as ExpBomVersion}, this);
                                          return SaveChanges(SaveChangesOptions.PostOnlySetProperties).ToList();
                                       }

                                       public IEnumerable<object> CreateBom(object version, object header, object lines) {
                                          if (header == null){
                                              ApplyChangeTracking(new []{version as ExpBomVersion}, this);
                                              return SaveChanges(" + Ax7Globals.GetBatchSaveOptionsText(true) + @").ToList();
                                          }

                                          ApplyChangeTracking(new []{header as ExpBomHeader}, this);

                                          DataServiceResponse response = null;
                                          response = SaveChanges(SaveChangesOptions.PostOnlySetProperties);

                                          if ( response != null && response.Any() ) {                           
                                             var operationResponse = response.ToList()[0] as ChangeOperationResponse;
                                             if ( operationResponse != null ) {
                                                var entityDescriptor = operationResponse.Descriptor as EntityDescriptor;
                                                if ( entityDescriptor != null ) {
                                                   var bomHeader = entityDescriptor.Entity as ExpBomHeader;
                                                   if ( bomHeader != null ) {
                                                      string bomId = bomHeader.BOMId;
                                                      var bomVersion = version as ExpBomVersion;
                                                      bomVersion.BOMId = bomId;
                                                      ApplyChangeTracking(new []{version as ExpBomVersion}, this);

                                                      var linesList = lines as List<object>;
                                                      var bomLines = new List<BillOfMaterialsLine>();
                                          
                                                      foreach (var line in linesList) {
                                                         var bomLine = line as BillOfMaterialsLine;
                                                         bomLine.BOMId = bomId;
                                                         bomLines.Add(bomLine);
                                                      }

                                                      ApplyChangeTracking(bomLines, this);

                                                      return SaveChanges(SaveChangesOptions.PostOnlySetProperties).ToList();
                                                   }
                                                }
                                             }
                                          }
                                          return null;
                                       }

                                       public object GetBomHeader(string bomId, string company) {
                                          System.Func<string, string> escape = v => (v ?? """").Replace(""'"", ""''"");
                                          return ExpBomHeaders.AddQueryOption(""$filter"", string.Format(""BOMId eq '{0}' and dataAreaId eq '{1}'"", escape(bomId), escape(company))).AddQueryOption(""cross-company"", ""true"").FirstOrDefault();
                                       }

                                       public object CreateBomHeader(object header) {
                                          AddToExpBomHeaders(header as ExpBomHeader);
                                          return SaveChanges();
                                       }

                                       public object GetBomLines(string bomId, string company) {
                                          System.Func<string, string> escape = v => (v ?? """").Replace(""'"", ""''"");
                                          return BillOfMaterialsLines.AddQueryOption(""$filter"", string.Format(""BOMId eq '{0}' and dataAreaId eq '{1}'"", escape(bomId), escape(company))).AddQueryOption(""cross-company"", ""true"");
                                       }
                                    }
                                }";
        }

        /// <summary>
        /// Returns null for any configurable type this definition does not list. Bom
        /// resolves to the generated BillOfMaterialsLine class.
        /// </summary>
        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            // Each case resolves by full type name, and Assembly.GetType returns null when the
            // compiled proxy lacks that class, so even a listed type can yield null.
            switch (type)
            {
                case MSAxConfigurableType.BomVersion:
                    // BomVersion maps to ExpBomVersion, the class GetActiveBomVersion returns and
                    // whose BOMId CreateBom overwrites with the saved header's value.
                    return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpBomVersion");
                case MSAxConfigurableType.BomTable:
                    // BomTable maps to the header class. CreateBom saves it alone first because
                    // the BOMId needed by the version and lines is read from that save's response.
                    return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpBomHeader");
                case MSAxConfigurableType.Bom:
                    // Bom resolves to BillOfMaterialsLine, the class CreateBom stamps with the
                    // header's BOMId and GetBomLines queries through the BillOfMaterialsLines set.
                    return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.BillOfMaterialsLine");
                default:
                    // Unlisted members of the enum, such as ProductMaster, land here.
                    return null;
            }
        }

        /// <summary>
        /// Always returns null, so callers get no entity back from a response through this
        /// definition.
        /// </summary>
        public override MSAxEntity GetFirstEntityFromResponse(Object responseObject, Assembly dynamicProxyAssembly)
        {
            return null;
        }

        /// <summary>
        /// An entity that already wraps a source object is populated in place. Otherwise a new
        /// instance of the mapped generated class is created.
        /// </summary>
        public override Object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            Object returnObject = null;
            // ObjectType is not consulted on this branch, so a wrapped object of any class is
            // refilled as it is; only unwrapped entities reach the switch.
            if (entity.SourceObject != null)
            {
                returnObject = DynamicEntityUtil.PopulateObjectFromDynamicEntity(entity, entity.SourceObject);
            }
            else
            {
                // Types not handled here fall through, and the method returns null.
                switch (entity.ObjectType)
                {
                    // These class names repeat those in GetEntityType, and keeping both in step
                    // ensures a created object has the type GetEntityType reports.
                    case MSAxConfigurableType.BomVersion:
                        returnObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "ODataClient.Microsoft.Dynamics.DataEntities.ExpBomVersion");
                        break;
                    case MSAxConfigurableType.BomTable:
                        returnObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "ODataClient.Microsoft.Dynamics.DataEntities.ExpBomHeader");
                        break;
                    case MSAxConfigurableType.Bom:
                        returnObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "ODataClient.Microsoft.Dynamics.DataEntities.BillOfMaterialsLine");
                        break;
                }
            }

            return returnObject;
        }

        /// <summary>
        /// Always throws, so callers must not read BOM entity lists from a response through this
        /// definition.
        /// </summary>
        public override IEnumerable<MSAxEntity> GetEntitiesFromResponse(Object responseObject, Assembly dynamicProxyAssembly)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The result list keeps the input order and has one entry per entity, which may be null.
        /// An empty input gives an empty list.
        /// </summary>
        public override Object GetEntitiesAsNativeObject(IEnumerable<MSAxEntity> entities, Assembly dynamicProxyAssembly)
        {
            // The list is filled eagerly. A null entities argument throws as the loop starts, and
            // a null element throws when its SourceObject is read.
            var objects = new List<Object>();
            foreach (MSAxEntity entity in entities)
            {
                object nativeObject = null;
                if (entity.SourceObject != null)
                {
                    nativeObject = DynamicEntityUtil.PopulateObjectFromDynamicEntity(entity, entity.SourceObject);
                }
                else
                {
                    // The SourceObject branch here repeats the check inside
                    // GetEntityAsNativeObject, so both paths give the same result.
                    nativeObject = GetEntityAsNativeObject(entity, dynamicProxyAssembly);
                }
                // Null results are added too, so output position i always matches input element i.
                // The result is a List<object>, the shape the injected CreateBom casts its lines
                // argument to.
                objects.Add(nativeObject);
            }
            return objects;
        }
    }
}
