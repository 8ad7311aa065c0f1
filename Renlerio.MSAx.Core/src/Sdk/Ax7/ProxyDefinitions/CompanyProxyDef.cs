/*
 * Extends the generated OData client for the Company type and maps its entities. Before the proxy
 * source is compiled, AddExtensionMethods appends a partial Resources class that adds
 * GetCompanies, so the compiled assembly exposes it through IAx7ExtensionProxy. Afterward
 * GetEntityType and GetEntityAsNativeObject look up ExpCompanyInfo by its full name in that same
 * compiled assembly.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;

namespace Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions {
   public class CompanyProxyDef : AxDynamicProxyDef {
      /// <summary>
      /// Full name of the generated context class. It must match the namespace and class of the
      /// partial appended in AddExtensionMethods, since the two partial halves merge only when both
      /// match.
      /// </summary>
      public override string ClientTypeName { get { return "ODataClient.Microsoft.Dynamics.DataEntities.Resources"; } }

      /// <summary>
      /// Lists one configurable type, Company, as handled by this definition.
      /// </summary>
      public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes {
         get {
            return new List<MSAxConfigurableType> {
               MSAxConfigurableType.Company
            };
         }
      }

      public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e) {
         // The appended text is concatenated onto the existing snippet source, so it compiles in
         // the same unit as the generated client code and can extend its Resources class.
         CodeSnippetCompileUnit dynamicEntityProxy = e.CodeCompileUnit as CodeSnippetCompileUnit;
         // GetCompanies calls ToList on ExpCompanyInfos, which runs the query against the service
         // at once and returns every row of that set. The result is typed as IEnumerable<object>,
         // so callers going through IAx7ExtensionProxy need not know the generated type.
         dynamicEntityProxy.Value += "namespace ODataClient.Microsoft.Dynamics.DataEntities {" +
                                    "using System.Linq;" +
                                    "using System.Collections.Generic;  " +

                                    "public partial class Resources : Renlerio.MSAx.Core.Sdk.Ax7.IAx7ExtensionProxy { " +
                                       "public IEnumerable<object> GetCompanies() {" +
                                          "return ExpCompanyInfos.ToList();  " +
                                       "}" +
                                    "}" +
                                "}";
      }
      /// <summary>
      /// Returns the type of the ExpCompanyInfos set's entities.
      /// </summary>
      public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly) {
         return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpCompanyInfo");
      }

      public override MSAxEntity GetFirstEntityFromResponse(Object responseObject, Assembly dynamicProxyAssembly) {
         return null;
      }

      /// <summary>
      /// Always builds a new ExpCompanyInfo object, whatever the entity's type.
      /// </summary>
      public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly) {
         return DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "ODataClient.Microsoft.Dynamics.DataEntities.ExpCompanyInfo");
      }

      public override IEnumerable<MSAxEntity> GetEntitiesFromResponse(Object responseObject, Assembly dynamicProxyAssembly) {
         throw new NotImplementedException();
      }

      public override object GetEntitiesAsNativeObject(IEnumerable<MSAxEntity> entities, Assembly dynamicProxyAssembly) {
         throw new NotImplementedException();
      }
   }
}
