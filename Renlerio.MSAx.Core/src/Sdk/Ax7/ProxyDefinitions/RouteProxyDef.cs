/*
 * Extends the same generated Resources client for production routes and converts MSAxEntity
 * wrappers to the route classes. AddExtensionMethods appends a partial Resources class with
 * lookups filtered by item dimensions, site and company, or by route and company, always with the
 * cross-company option, plus create methods that save through the client. Filter values in each
 * lookup are first rewritten by statements that EscapeFilterQuotes produces while the source text
 * is assembled. After compilation, GetEntityType and GetEntityAsNativeObject resolve the five
 * listed configurable types by full class name, and GetEntitiesAsNativeObject converts sequences
 * in order.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System.Reflection;

namespace Renlerio.MSAx.Core.Sdk.Ax7.ProxyDefinitions {
   /// <summary>
   /// Supplies the route entity types and injects route query and save methods into the generated
   /// Resources client class.
   /// </summary>
   class RouteProxyDef : AxDynamicProxyDef {
      /// <summary>
      /// Must name the class that the appended partial declaration extends, since the injected code
      /// uses entity sets and AddTo methods it expects on that generated class.
      /// </summary>
      public override string ClientTypeName { get { return "ODataClient.Microsoft.Dynamics.DataEntities.Resources"; } }
      
      /// <summary>
      /// The five types line up with the five arguments of the injected CreateRoute: version,
      /// header, operations, operation properties and resource requirements. With no header,
      /// CreateRoute saves only the version. Otherwise it saves the header alone and reads RouteId
      /// from the ExpRouteHeader in the first operation of that response. It copies that RouteId
      /// onto the version and every element of the three lists, tracking each one, and saves them
      /// together using the text from Ax7Globals.GetBatchSaveOptionsText(true). If the response
      /// holds no header, it returns null after the header was sent.
      /// </summary>
      public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes {
         get {
            // A new list is built on every read. Besides CreateRoute, the injected
            // BeginExpRouteOperationPropertiesChangeTracking tracks one properties object and
            // saves nothing. GetRouteLines and GetRouteProperties return unexecuted queries that
            // run when enumerated, while GetActiveRouteVersion and GetRouteHeader fetch the first
            // match or null.
            return new List<MSAxConfigurableType> {
               MSAxConfigurableType.RouteVersion,
               MSAxConfigurableType.RouteTable,
               MSAxConfigurableType.Route,
               MSAxConfigurableType.RouteOperationProperties,
               MSAxConfigurableType.RouteOperationResourceRequirements
            };
         }
      }
      
      /// <summary>
      /// Appends source text to the snippet unit, so the partial Resources class is extended before
      /// compilation. Every method here must compile against the generated entity sets; a wrong
      /// name only fails when the proxy is compiled.
      /// </summary>
      public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e) {
         // The 'as' cast yields null for any other compile unit type, and the append below would
         // then throw.
         CodeSnippetCompileUnit dynamicEntityProxy = e.CodeCompileUnit as CodeSnippetCompileUnit;
         // Added SaveChanges to ExpRouteVersion in case only ExpRouteVersion exist in the route
         dynamicEntityProxy.Value += "namespace ODataClient.Microsoft.Dynamics.DataEntities {" +
                                    "using System.Linq;" +
                                    "using System.Collections.Generic;" +
                                    "using global::Microsoft.OData.Client;" +

                                    "public partial class Resources : Renlerio.MSAx.Core.Sdk.Ax7.IAx7ExtensionProxy { " +
                                       "public object GetActiveRouteVersion(string itemId, string configId, string color, string size, string style, string siteId, string company) {" +
                                          EscapeFilterQuotes("itemId", "configId", "color", "size", "style", "siteId", "company") +
                                          "return ExpRouteVersions.AddQueryOption(\"$filter\", string.Format(\"ItemNumber eq '{0}' and ProductConfigurationId eq '{1}' " +
                                                                                                                "and ProductColorId eq '{2}' and ProductSizeId eq '{3}' and ProductStyleId eq '{4}' " +
                                                                                                                "and ProductionSiteId eq '{5}' and dataAreaId eq '{6}'\", " +
                                                                                                                "itemId, configId, color, size, style, siteId, company))" +                                                                                     
                                                                                                                ".AddQueryOption(\"cross-company\", \"true\")" +
                                                                                                                ".FirstOrDefault();" +
                                       "}" +

                                       "public IEnumerable<object> CreateRouteVersion(object version) {" +
                                          "ApplyChangeTracking(new []{version as ExpRouteVersion}, this);" +
                                          "return SaveChanges(SaveChangesOptions.PostOnlySetProperties).ToList();" +
                                       "}" +

                                       "public IEnumerable<object> CreateRoute(object version, object header, object lines, object properties, object resourceReqs) {" +
                                          "if (header == null){" +
                                              "ApplyChangeTracking(new []{version as ExpRouteVersion}, this);" +
                                              "return SaveChanges(SaveChangesOptions.PostOnlySetProperties).ToList();" +
                                          "}" +
                                          
                                          "ApplyChangeTracking(new []{header as ExpRouteHeader}, this);" +

                                          "DataServiceResponse response = null;" +
                                          "response = SaveChanges(SaveChangesOptions.PostOnlySetProperties);" +

                                          "if ( response != null && response.Any() ) {" +                           
                                             "var operationResponse = response.ToList()[0] as ChangeOperationResponse;" +
                                             "if ( operationResponse != null ) {" +
                                                "var entityDescriptor = operationResponse.Descriptor as EntityDescriptor;" +
                                                "if ( entityDescriptor != null ) {" +
                                                   "var routeHeader = entityDescriptor.Entity as ExpRouteHeader;" +
                                                   "if ( routeHeader != null ) {" +
                                                      "string routeId = routeHeader.RouteId;" +
                                                      "var routeVersion = version as ExpRouteVersion;" +
                                                      "routeVersion.RouteId = routeId;" +
                                                      "ApplyChangeTracking(new []{routeVersion}, this);" +

                                                      "var linesList = lines as List<object>;" +
                                          
                                                      "foreach (var line in linesList)" +
                                                      "{" +
                                                         "var routeLine = line as ExpRouteRouteOperation;" +
                                                         "routeLine.RouteId = routeId;" +
                                                         "ApplyChangeTracking(new []{routeLine}, this);" +
                                                      "}" +

                                                      "var propertiesList = properties as List<object>;" +
                                          
                                                      "foreach (var props in propertiesList)" +
                                                      "{" +
                                                         "var routeLineProps = props as ExpRouteOperationProperties;" +
                                                         "routeLineProps.RouteId = routeId;" +
                                                         "ApplyChangeTracking(new []{routeLineProps}, this);" +
                                                      "}" +

                                                      "var resourceReqsList = resourceReqs as List<object>;" +

                                                      "foreach (var resourceReq in resourceReqsList)" +
                                                      "{" +
                                                         "var routeLineResourceReq = (ExpRouteResourceRequirement)resourceReq;" +
                                                         "routeLineResourceReq.RouteId = routeId;" +
                                                         "ApplyChangeTracking(new []{routeLineResourceReq}, this);" +
                                                      "}" +

                                                      "return SaveChanges(" + Ax7Globals.GetBatchSaveOptionsText(true) + ").ToList();" +
                                                   "}" +
                                                "}" +
                                             "}" +
                                          "}" +
                                          "return null;" +
                                       "}" +

                                       "public void BeginExpRouteOperationPropertiesChangeTracking(object routeOperationProperty) {" +
                                          "ApplyChangeTracking(new []{ routeOperationProperty }, this);" +
                                       "}" +

                                       "public object GetRouteHeader(string routeId, string company) {" +
                                          EscapeFilterQuotes("routeId", "company") +
                                          "return ExpRouteHeaders.AddQueryOption(\"$filter\", string.Format(\"RouteId eq '{0}' and dataAreaId eq '{1}'\", routeId, company))" +                                                                                     
                                                                                    ".AddQueryOption(\"cross-company\", \"true\")" +
                                                                                    ".FirstOrDefault();" +
                                       "}" +

                                       "public object CreateRouteHeader(object header) {" +
                                          "AddToExpRouteHeaders(header as ExpRouteHeader);" +
                                          "return SaveChanges();" +
                                       "}" +

                                       "public object GetRouteLines(string routeId, string company) {" +
                                          EscapeFilterQuotes("routeId", "company") +
                                          "return ExpRouteRouteOperations.AddQueryOption(\"$filter\", string.Format(\"RouteId eq '{0}' and dataAreaId eq '{1}'\", routeId, company))" +                                                                                     
                                                                                    ".AddQueryOption(\"cross-company\", \"true\");" +                                                                                                                                      
                                       "}" +

                                       "public object GetRouteProperties(string routeId, string company) {" +
                                          EscapeFilterQuotes("routeId", "company") +
                                          "return ExpRouteOperationProperties.AddQueryOption(\"$filter\", string.Format(\"RouteId eq '{0}' and dataAreaId eq '{1}'\", routeId, company))" +                                                                                     
                                                                                    ".AddQueryOption(\"cross-company\", \"true\");" +                                                                                                                                      
                                       "}" +
                                    "}" +
                                "}";
      }
      /// <summary>
      /// Emits one statement per parameter that turns null into an empty string and doubles single
      /// quotes, so the value stays inside the quoted OData literal. For example O'Brien becomes
      /// O''Brien. Call it before the string.Format that builds the filter.
      /// </summary>
      private static string EscapeFilterQuotes(params string[] parameterNames) {
         // Runs while the source text is assembled, not when the proxy runs, and its result is C#
         // spliced into a method body. For example EscapeFilterQuotes("routeId", "company")
         // returns routeId = (routeId ?? "").Replace("'", "''"); followed by the same statement
         // for company. These reassign the parameters before string.Format reads them.
         string statements = string.Empty;
         // Each statement ends in its own semicolon, so plain concatenation with no separator
         // still yields valid C#.
         foreach (string name in parameterNames) {
            // The names are pasted into source text, so each must match a parameter of the
            // generated method exactly.
            statements += name + " = (" + name + " ?? \"\").Replace(\"'\", \"''\");";
         }
         // With no names this returns an empty string and injects nothing, leaving those filter
         // values as passed.
         return statements;
      }

      /// <summary>
      /// Unknown types fall through to null, so callers must handle a missing mapping.
      /// </summary>
      public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly) {
         // Each listed type maps by full name, and Assembly.GetType returns null when the compiled
         // proxy lacks that class, so even a listed type can give null.
         switch (type) {
            case MSAxConfigurableType.RouteVersion: 
               // RouteVersion maps to ExpRouteVersion, whose RouteId CreateRoute overwrites with
               // the saved header's RouteId before the final save.
               return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpRouteVersion");
            case MSAxConfigurableType.RouteTable:
               // RouteTable maps to the header class. CreateRoute sends it in a save of its own
               // because the RouteId needed by the other objects is read from that save's
               // response.
               return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpRouteHeader");
            case MSAxConfigurableType.Route:
               // Route maps to ExpRouteRouteOperation, the element type CreateRoute expects in its
               // lines argument and GetRouteLines queries.
               return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpRouteRouteOperation");
            case MSAxConfigurableType.RouteOperationProperties:
               return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpRouteOperationProperties");
            case MSAxConfigurableType.RouteOperationResourceRequirements:
               // Maps to ExpRouteResourceRequirement. CreateRoute casts each resource requirement
               // to this class directly, so an element of another class there throws
               // InvalidCastException.
               return DynamicProxyAssembly.GetType("ODataClient.Microsoft.Dynamics.DataEntities.ExpRouteResourceRequirement");
         }
         return null;
      }

      /// <summary>
      /// Always null; this definition does not read single entities from responses.
      /// </summary>
      public override MSAxEntity GetFirstEntityFromResponse(Object responseObject, Assembly dynamicProxyAssembly) {
         return null;
      }

      /// <summary>
      /// An entity that already wraps a client object is copied back into that object, which keeps
      /// it tracked by the context. Otherwise a fresh client object of the matching type is built.
      /// </summary>
      public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly) {
         object nativeObject = null;
         // This branch ignores ObjectType, so a wrapped object is refilled whatever its class;
         // only unwrapped entities go through the switch.
         if (entity.SourceObject != null) {
            nativeObject = DynamicEntityUtil.PopulateObjectFromDynamicEntity(entity, entity.SourceObject);
         }
         else {
            // A type not listed leaves nativeObject null.
            switch (entity.ObjectType) {
               // These class names repeat those in GetEntityType, and keeping both in step ensures
               // a created object has the type GetEntityType reports.
               case MSAxConfigurableType.RouteVersion:
                  nativeObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "ODataClient.Microsoft.Dynamics.DataEntities.ExpRouteVersion");
                  break;
               case MSAxConfigurableType.RouteTable:
                  nativeObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "ODataClient.Microsoft.Dynamics.DataEntities.ExpRouteHeader");
                  break;
               case MSAxConfigurableType.Route:
                  nativeObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "ODataClient.Microsoft.Dynamics.DataEntities.ExpRouteRouteOperation");
                  break;
               case MSAxConfigurableType.RouteOperationProperties:
                  nativeObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "ODataClient.Microsoft.Dynamics.DataEntities.ExpRouteOperationProperties");
                  break;
               case MSAxConfigurableType.RouteOperationResourceRequirements:
                  nativeObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "ODataClient.Microsoft.Dynamics.DataEntities.ExpRouteResourceRequirement");
                  break;
            }
         }
         return nativeObject;
      }

      /// <summary>
      /// Reading entity lists from responses is not supported here and throws.
      /// </summary>
      public override IEnumerable<MSAxEntity> GetEntitiesFromResponse(Object responseObject, Assembly dynamicProxyAssembly) {
         throw new NotImplementedException();
      }

      /// <summary>
      /// Keeps input order and adds one output per entity, including null when no mapping exists.
      /// </summary>
      public override object GetEntitiesAsNativeObject(IEnumerable<MSAxEntity> entities, Assembly dynamicProxyAssembly) {
         // The list is filled eagerly and returned as List<object>, the type CreateRoute casts its
         // lines, properties and resource requirement arguments to. A null element in such a list
         // makes CreateRoute throw when it sets RouteId.
         List<object> nativeObjects = new List<object>();
         foreach (MSAxEntity entity in entities) {
            object nativeObject = null;
            // Same test as in GetEntityAsNativeObject, so wrapped entities give the same result on
            // either path.
            if (entity.SourceObject != null) {
               nativeObject = DynamicEntityUtil.PopulateObjectFromDynamicEntity(entity, entity.SourceObject);               
            }
            else {
               nativeObject = GetEntityAsNativeObject(entity, dynamicProxyAssembly);
            }
            // Null results are kept, so output position i always corresponds to input element i.
            nativeObjects.Add(nativeObject);
         }

         return nativeObjects;
      }
   }
}
