/*
 * Extends the generated OData context for the Exp_BomConfigTable type with a filtered lookup of
 * ExpBomConfigurations and a call that starts change tracking on a configuration.
 * AddExtensionMethods appends that source before compilation. EscapeFilterQuotes emits statements
 * at the top of the lookup, so quotes in arguments are doubled before they are formatted into the
 * $filter text. GetEntityType and GetEntityAsNativeObject then resolve ExpBomConfiguration in the
 * compiled assembly.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Reflection;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;

namespace Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions {
   class ExpBomConfigurationProxyDef : AxDynamicProxyDef {
      public override string ClientTypeName { get { return "ODataClient.Microsoft.Dynamics.DataEntities.Resources"; } }

      public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes {
         get {
            return new List<MSAxConfigurableType> {
               MSAxConfigurableType.Exp_BomConfigTable
            };
         }
      }

      public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e) {
         CodeSnippetCompileUnit dynamicEntityProxy = e.CodeCompileUnit as CodeSnippetCompileUnit;
         // GetExpBomConfig picks one of two filters. With a non-empty configId it matches hash,
         // type, configId and itemId. A null configId has already become an empty string by this
         // point, and an empty configId drops the ConfigId clause. Both branches add
         // cross-company=true and return the query unexecuted, so the caller decides when it runs.
         // BeginExpBomConfigChangeTracking attaches an existing object and marks it modified, with
         // AttachTo first because UpdateObject needs a tracked entity. A new object is instead
         // queued for insertion.
         dynamicEntityProxy.Value += "namespace ODataClient.Microsoft.Dynamics.DataEntities {" +
                                    "using System.Linq;" +
                                    "using System.Collections.Generic;" +
                                    "using global::Microsoft.OData.Client;" +

                                    "public partial class Resources : Renlerio.MSAx.Core.Sdk.Ax7.IAx7ExtensionProxy { " +
                                       "public object GetExpBomConfig(string hash, string type, string configId, string itemId) {" +
                                          EscapeFilterQuotes("hash", "type", "configId", "itemId") +
                                          "if (!string.IsNullOrEmpty(configId)){" +
                                             "return ExpBomConfigurations.AddQueryOption(\"$filter\", string.Format(\"ExpBomRouteHash eq '{0}' and ExpBomRouteType eq '{1}' and ConfigId eq '{2}' and ItemId eq '{3}'\", hash, type, configId, itemId)).AddQueryOption(\"cross-company\", \"true\");" +
                                          "}" +

                                          "return ExpBomConfigurations.AddQueryOption(\"$filter\", string.Format(\"ExpBomRouteHash eq '{0}' and ExpBomRouteType eq '{1}' and ItemId eq '{2}'\", hash, type, itemId)).AddQueryOption(\"cross-company\", \"true\");" +
                                       "}" +

                                    "public void BeginExpBomConfigChangeTracking(object expBomConfig, bool isExisting) {" +
                                          "if (isExisting) {" +
                                             "AttachTo(\"ExpBomConfigurations\", expBomConfig);" +
                                             "UpdateObject(expBomConfig);" +
                                          "} else {" +
                                             "AddToExpBomConfigurations(expBomConfig as ExpBomConfiguration);" +
                                          "}" +

                                       "}" +
                                    "}" +
                                "}";
      }

      /// <summary>
      /// Returns C# source, not values: one assignment per name that turns null into an empty
      /// string and doubles each single quote, the OData rule for a quote inside a string literal.
      /// For example, a'b becomes a''b, so ItemId eq 'a''b' stays one literal. Each name must equal
      /// a parameter name of the generated method.
      /// </summary>
      private static string EscapeFilterQuotes(params string[] parameterNames) {
         string statements = string.Empty;
         foreach (string name in parameterNames) {
            statements += name + " = (" + name + " ?? \"\").Replace(\"'\", \"''\");";
         }
         return statements;
      }

      public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly) {
         // The name must match the entity class generated for the ExpBomConfigurations set.
         return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpBomConfiguration");
      }

      public override MSAxEntity GetFirstEntityFromResponse(Object responseObject, Assembly dynamicProxyAssembly) {
         return null;
      }

      public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly) {
         return DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "ODataClient.Microsoft.Dynamics.DataEntities.ExpBomConfiguration");
      }

      public override IEnumerable<MSAxEntity> GetEntitiesFromResponse(Object responseObject, Assembly dynamicProxyAssembly) {
         throw new NotImplementedException();
      }

      public override object GetEntitiesAsNativeObject(IEnumerable<MSAxEntity> entities, Assembly dynamicProxyAssembly) {
         throw new NotImplementedException();
      }
   }
}
