/*
 * Describes to the dynamic OData proxy how the Product configurable type is served. The generated
 * Resources client is named as the client type. Extra query and create methods are appended to its
 * source before compilation. Entities are then mapped to and from the compiled ExpEcoResProduct
 * class. These classes exist only in the compiled proxy assembly, so GetEntityType and
 * GetEntityAsNativeObject look them up by full name in that assembly instead of referencing them.
 */
using System;
using System.Collections;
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
    class ProductProxyDef : AxDynamicProxyDef
    {
        public override string ClientTypeName
        {
            get { return "ODataClient.Microsoft.Dynamics.DataEntities.Resources"; }
        }

        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes
        {
            get
            {
                return new List<MSAxConfigurableType>()
                {
                    MSAxConfigurableType.Product
                };
            }
        }

        public override void AddExtensionMethods(Renlerio.MPC.Utilities.DynamicServiceProxy.BeforeCodeCompilationEventArgs e)
        {
            // The event's compile unit must be a CodeSnippetCompileUnit, whose Value is raw source
            // text that the snippet extends; the as cast yields null for any other unit type.
            CodeSnippetCompileUnit unit = e.CodeCompileUnit as CodeSnippetCompileUnit;
            // GetExpEcoResProduct doubles single quotes, so a number like O'Neil is filtered as
            // 'O''Neil', and it treats null as an empty number. It searches across all companies,
            // fetches only ProductNumber, and gives null when nothing matches.
            // CreateExpEcoResProduct queues the product for insert and sends it at once through
            // SaveChanges.
            unit.Value += @"namespace ODataClient.Microsoft.Dynamics.DataEntities {
                                    using System.Linq;
                                    using System.Collections.Generic;
                                    using global::Microsoft.OData.Client;

                                    public partial class Resources : Renlerio.MSAx.Core.Sdk.Ax7.IAx7ExtensionProxy { 
                                       public object GetExpEcoResProduct(string productNumber) {
                                          return ExpEcoResProducts.AddQueryOption(""$filter"", string.Format(""ProductNumber eq '{0}'"", (productNumber ?? string.Empty).Replace(""'"", ""''""))).AddQueryOption(""cross-company"", ""true"").AddQueryOption(""$select"", ""ProductNumber"").FirstOrDefault();
                                       }

                                       public object CreateExpEcoResProduct(object product) {
                                          AddToExpEcoResProducts(product as ExpEcoResProduct);
                                          return SaveChanges();
                                       }
                                    }
                                }";
        }

        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            switch (type)
            {
                case MSAxConfigurableType.Product:
                    // Assembly.GetType returns null if the compiled proxy has no class of this
                    // name.
                    return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpEcoResProduct");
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

            // An entity that already carries its native object has that object updated; otherwise
            // a new ExpEcoResProduct is built from the entity through the proxy assembly.
            if (entity.SourceObject != null)
            {
                returnObject = DynamicEntityUtil.PopulateObjectFromDynamicEntity(entity, entity.SourceObject);
            }
            else
            {
                returnObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "ODataClient.Microsoft.Dynamics.DataEntities.ExpEcoResProduct");
            }

            return returnObject;
        }
    }
}
