/*
 * Extends the generated OData context for the Person type with GetPerson, a lookup of People by
 * NameAlias. AddExtensionMethods appends that source before compilation and inserts the
 * quote-escaping statement from EscapeFilterQuotes for the argument. GetEntityType resolves Person
 * in the compiled assembly.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System.Reflection;

namespace Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions {
   class PersonProxyDef : AxDynamicProxyDef {
      public override string ClientTypeName { get { return "ODataClient.Microsoft.Dynamics.DataEntities.Resources"; } }
      public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes {
         get {
            return new List<MSAxConfigurableType> {
               MSAxConfigurableType.Person
            };
         }
      }
      public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e) {
         CodeSnippetCompileUnit dynamicEntityProxy = e.CodeCompileUnit as CodeSnippetCompileUnit;
         // GetPerson runs the request through FirstOrDefault rather than returning a query. It
         // gives back the first matching Person, or null when none matches. A null nameAlias is
         // first turned into an empty string, so the filter becomes NameAlias eq ''.
         dynamicEntityProxy.Value += "namespace ODataClient.Microsoft.Dynamics.DataEntities {" +
                                    "using System.Linq;" +

                                    "public partial class Resources : Renlerio.MSAx.Core.Sdk.Ax7.IAx7ExtensionProxy { " +
                                       "public object GetPerson(string nameAlias) {" +
                                          EscapeFilterQuotes("nameAlias") +
                                          "return People.AddQueryOption(\"$filter\", string.Format(\"NameAlias eq '{0}'\", nameAlias)).FirstOrDefault();" +
                                       "}" +
                                    "}" +
                                "}";
      }
      /// <summary>
      /// Emits one source statement per parameter name that replaces null with an empty string and
      /// doubles single quotes. For example, nameAlias x'y becomes x''y inside the $filter literal.
      /// </summary>
      private static string EscapeFilterQuotes(params string[] parameterNames) {
         string statements = string.Empty;
         foreach (string name in parameterNames) {
            statements += name + " = (" + name + " ?? \"\").Replace(\"'\", \"''\");";
         }
         return statements;
      }
      public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly) {
         // Resolved by full name in the compiled proxy assembly, so it depends on the generated
         // Person class keeping this namespace.
         return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.Person");
      }
      public override MSAxEntity GetFirstEntityFromResponse(Object responseObject, Assembly dynamicProxyAssembly) {
         return null;
      }
      public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly) {
         throw new NotImplementedException();
      }
      public override IEnumerable<MSAxEntity> GetEntitiesFromResponse(Object responseObject, Assembly dynamicProxyAssembly) {
         throw new NotImplementedException();
      }
      public override object GetEntitiesAsNativeObject(IEnumerable<MSAxEntity> entities, Assembly dynamicProxyAssembly) {
         throw new NotImplementedException();
      }
   }
}
