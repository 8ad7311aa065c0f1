/*
 * Appends C# source text to the dynamic proxy's compile unit, extending the partial Resources
 * class with a Name lookup and a create-and-save method for configuration dimensions. It also
 * converts between MSAxEntity and the generated ExpConfigDimension type. GetEntityType and
 * GetEntityAsNativeObject look that type up by its full name in the compiled proxy assembly. Only
 * single-entity conversion produces a value: the first-entity conversion returns null and both
 * list conversions throw.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Reflection;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System.Linq;

namespace Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions {
   /// <summary>
   /// Looks up configuration dimensions by Name and creates new ones on the shared Resources
   /// client.
   /// </summary>
   class ExpConfigDimensionProxyDef : AxDynamicProxyDef {
      /// <summary>
      /// The extension methods are compiled into this class, which the other proxy definitions here
      /// also extend as a partial class.
      /// </summary>
      public override string ClientTypeName { get { return "ODataClient.Microsoft.Dynamics.DataEntities.Resources"; } }

      /// <summary>
      /// Only Exp_Dim_Config is handled by this definition; a new list is built on each read.
      /// </summary>
      public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes {
         get {
            return new List<MSAxConfigurableType> {
               MSAxConfigurableType.Exp_Dim_Config
            };
         }
      }

      /// <summary>
      /// CreateExpConfigDimension saves, then returns the entity from the first change response.
      /// The caller receives null when the response is empty or not an entity change.
      /// </summary>
      public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e) {
         CodeSnippetCompileUnit dynamicEntityProxy = e.CodeCompileUnit as CodeSnippetCompileUnit;
         // The global alias matters because, inside namespace
         // ODataClient.Microsoft.Dynamics.DataEntities, a bare Microsoft would resolve to
         // ODataClient.Microsoft. GetExpConfigDimension uses FirstOrDefault, so it returns null
         // when no Name matches and only the first row when several match.
         dynamicEntityProxy.Value += "namespace ODataClient.Microsoft.Dynamics.DataEntities {" +
                                    "using System.Linq;" +
                                    "using System.Collections.Generic;" +
                                    "using global::Microsoft.OData.Client;" +

                                    "public partial class Resources : Renlerio.MSAx.Core.Sdk.Ax7.IAx7ExtensionProxy { " +
                                       "public object GetExpConfigDimension(string configId) {" +
                                          EscapeFilterQuotes("configId") +
                                          "return ExpConfigDimensions.AddQueryOption(\"$filter\", string.Format(\"Name eq '{0}'\", configId)).FirstOrDefault();" +
                                       "}" +
                                       "public object CreateExpConfigDimension(object configDim) {" +
                                          "AddToExpConfigDimensions(configDim as ExpConfigDimension);" +

                                          "DataServiceResponse response = null;" +
                                          "response = SaveChanges();" +

                                          "if ( response != null && response.Any() ) {" +                           
                                             "var operationResponse = response.ToList()[0] as ChangeOperationResponse;" +
                                             "if ( operationResponse != null ) {" +
                                                "var entityDescriptor = operationResponse.Descriptor as EntityDescriptor;" +
                                                "if ( entityDescriptor != null ) {" +
                                                   "return entityDescriptor.Entity as ExpConfigDimension;" +
                                                "}" +
                                             "}" +
                                          "}" +
                                          "return null;" +
                                       "}" +
                                    "}" +
                                "}";
      }

      /// <summary>
      /// Null becomes an empty string and quotes are doubled before formatting, so a null configId
      /// matches Name eq ''.
      /// </summary>
      private static string EscapeFilterQuotes(params string[] parameterNames) {
         string statements = string.Empty;
         foreach (string name in parameterNames) {
            // For "configId" this emits configId = (configId ?? "").Replace("'", "''"); so a value
            // O'Brien is sent as O''Brien. The statements are joined with no separator, each
            // ending in its own semicolon.
            statements += name + " = (" + name + " ?? \"\").Replace(\"'\", \"''\");";
         }
         return statements;
      }

      public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly) {
         // The type argument is ignored. Assembly.GetType(string) returns null when the compiled
         // proxy lacks this type.
         return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpConfigDimension");
      }

      public override MSAxEntity GetFirstEntityFromResponse(Object responseObject, Assembly dynamicProxyAssembly) {
         // Responses are not turned into an MSAxEntity here, so callers always get null.
         return null;
      }

      /// <summary>
      /// Reuses the tracked source object when one is present, so updates apply to the same
      /// instance; otherwise a new one is created.
      /// </summary>
      public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly) {
         object nativeObject = null;
         if (entity.SourceObject != null) {
            nativeObject = DynamicEntityUtil.PopulateObjectFromDynamicEntity(entity, entity.SourceObject);
         }
         else {
            // The new object is not added to the context at this point; CreateExpConfigDimension
            // adds it through AddToExpConfigDimensions before saving.
            nativeObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "ODataClient.Microsoft.Dynamics.DataEntities.ExpConfigDimension");
         }
         return nativeObject;
      }

      /// <summary>
      /// List conversion is not supported and throws.
      /// </summary>
      public override IEnumerable<MSAxEntity> GetEntitiesFromResponse(Object responseObject, Assembly dynamicProxyAssembly) {
         // Both list conversions throw NotImplementedException, so callers must work one entity at
         // a time.
         throw new NotImplementedException();
      }

      public override object GetEntitiesAsNativeObject(IEnumerable<MSAxEntity> entities, Assembly dynamicProxyAssembly) {
         throw new NotImplementedException();
      }
   }
}
