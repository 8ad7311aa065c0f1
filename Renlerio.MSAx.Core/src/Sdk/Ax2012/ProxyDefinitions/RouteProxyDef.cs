/*
 * Connects a dynamically generated route service client to the common MSAx entity model, both
 * before and after the client code is compiled. Before compilation, AddExtensionMethods writes raw
 * C# snippets into the client class named by ServiceName, giving it uniform create, read, find and
 * connection-test entry points. After compilation, the remaining overrides resolve entity types in
 * the built assembly. They also wrap MSAxEntity values into an AxdRoutes document, and unwrap the
 * RouteVersion array from a response. The generated CreateEntity casts its argument to AxdRoutes,
 * which is the document type GetEntitiesAsNativeObject builds, so the two are meant to be used
 * together.
 */
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Renlerio.MSAx.Core.Sdk.Ax2012.ProxyDefinitions
{
    class RouteProxyDef : AxDynamicProxyDef
    {

        /// <summary>
        /// Serves as both the client type name and the target class for every generated method, so
        /// changing it moves all of them to a different class.
        /// </summary>
        const string ServiceName = "RoutesServiceClient";
        public override string ClientTypeName => ServiceName;
        /// <summary>
        /// GetEntityType has a case for each of these three types.
        /// </summary>
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes => new List<MSAxConfigurableType> { MSAxConfigurableType.RouteVersion, MSAxConfigurableType.RouteTable, MSAxConfigurableType.RouteTableToVersion };

        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            // The snippets below call Cast and ToArray, so these imports are added to the compile
            // unit for the injected code to compile.
            CodeUnitUtil.AddCodeNamespace(e.CodeCompileUnit, "System.Collections");
            CodeUnitUtil.AddCodeNamespace(e.CodeCompileUnit, "System.Linq");

            //CreateEntity
            CodeMemberMethod method = new CodeMemberMethod();
            method.Name = "CreateEntity";
            method.ReturnType = new CodeTypeReference(typeof(object));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // The snippet is inserted as source text and compiles only if CallContext, AxdRoutes
            // and create exist in the generated client. entityObject must be an AxdRoutes
            // document, such as one built by GetEntitiesAsNativeObject, or the cast throws
            // InvalidCastException.
            method.Statements.Add(new CodeSnippetExpression(@"CallContext context = new CallContext();
                                                           context.Company = company;
                                                           context.MessageId = messageId;
                                                           var nativeObject = (AxdRoutes)entityObject;
                                                           return create(context, nativeObject);"));

            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);

            //GetEntitiesByEntityKey
            method = new CodeMemberMethod();
            method.Name = "GetEntitiesByEntityKey";
            method.ReturnType = new CodeTypeReference(typeof(object));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "recordIds"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // recordIds must be an array whose elements are all EntityKey. A non-array gives null
            // from the as cast, and array.Cast then throws NullReferenceException. An element of
            // another type throws InvalidCastException during ToArray.
            method.Statements.Add(new CodeSnippetExpression(@"CallContext context = new CallContext();
                                                           context.Company = company;
                                                           context.MessageId = messageId;
                                                           Array array = recordIds as Array;
                                                           return read(context, array.Cast<EntityKey>().ToArray());"));
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);


            //GetEntity
            method = new CodeMemberMethod();
            method.Name = "GetEntity";
            method.ReturnType = new CodeTypeReference(typeof(object));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string[]), "searchParams"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // Only searchParams[0] is used, as a single RouteVersion.RouteId equality criterion.
            // For example, {"R-100"} runs find with RouteId = "R-100". An empty array throws
            // IndexOutOfRangeException.
            method.Statements.Add(new CodeSnippetExpression(@"CallContext context = new CallContext();
                                                context.Company = company;
                                                context.MessageId = messageId;
                                                var query = new QueryCriteria();
                                                CriteriaElement element = new CriteriaElement();
                                                element.DataSourceName =""RouteVersion"";
                                                element.FieldName = ""RouteId"";
                                                element.Operator = Operator.Equal;
                                                element.Value1 = searchParams[0];
                                                query.CriteriaElement = new[] { element };
                                                var result = find(context, query);
                                                return result;"));
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);

            //UpdateEntity
            method = new CodeMemberMethod();
            method.Name = "UpdateEntity";
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject") { Direction = FieldDirection.In });
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            method.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The UpdateEntity operation is not implemented for Routes.\");"));
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);


            //EntityExists
            method = new CodeMemberMethod();
            method.Name = "EntityExists";
            method.ReturnType = new CodeTypeReference(typeof(bool));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "objectId"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            method.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The EntityExists operation is not implemented for Routes.\");"));
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);

            //TestConnection
            method = new CodeMemberMethod();
            method.Name = "TestConnection";
            // Opening and then closing the client checks reachability. Any exception from Open
            // reaches the caller, so a normal return means a connection was opened.
            method.Statements.Add(new CodeSnippetExpression(@"Open();
                                       Close();"));
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);
        }

        /// <summary>
        /// Maps each configurable type to a class name in the compiled proxy assembly.
        /// RouteTableToVersion maps to AxdEntity_Route. Any other type returns null, and
        /// Assembly.GetType also returns null when the name is absent.
        /// </summary>
        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            switch (type)
            {
                case MSAxConfigurableType.RouteVersion:
                    return DynamicProxyAssembly.GetType("AxdEntity_RouteVersion");
                case MSAxConfigurableType.RouteTable:
                    return DynamicProxyAssembly.GetType("AxdEntity_RouteTable");
                case MSAxConfigurableType.RouteTableToVersion:
                    return DynamicProxyAssembly.GetType("AxdEntity_Route");
            }
            return null;
        }

        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            // Reads only the RouteVersion property of the response document. The first element is
            // tagged as RouteVersion, and a null or empty list yields null.
            IList<object> entities = responseObject.GetPropertyValue<IList<object>>("RouteVersion");
            if (entities != null && entities.Count > 0)
            {
                return new MSAxEntity(MSAxConfigurableType.RouteVersion, entities[0]);
            }
            return null;
        }

        public override IEnumerable<MSAxEntity> GetEntitiesFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            IList<object> entities = responseObject.GetPropertyValue<IList<object>>("RouteVersion");
            // Returns null rather than an empty list when the property is missing or empty, so
            // callers must check for null before enumerating.
            if (entities != null && entities.Count > 0)
            {
                List<MSAxEntity> returnVal = new List<MSAxEntity>();
                foreach (object obj in entities)
                {
                    // Every element is tagged RouteVersion, whatever its runtime type.
                    returnVal.Add(new MSAxEntity(MSAxConfigurableType.RouteVersion, obj));
                }
                return returnVal;
            }
            return null;
        }

        public override object GetEntitiesAsNativeObject(IEnumerable<MSAxEntity> entities, Assembly dynamicProxyAssembly)
        {
            // The input is materialized once so that Count and indexing do not enumerate the
            // source repeatedly.
            List<MSAxEntity> entityList = entities.ToList();

            // Builds an empty AxdRoutes document that will carry the entities in its RouteVersion
            // array.
            object returnVal = Activator.CreateInstance(dynamicProxyAssembly.GetType("AxdRoutes"));

            // The element type comes from the RouteVersion property's array type, so SetValue
            // accepts the converted objects. For two entities, this creates an array of length 2.
            Array arr = Array.CreateInstance(returnVal.GetType().GetProperty("RouteVersion").PropertyType.GetElementType(), entityList.Count);

            for (int i = 0; i < entityList.Count; i++)
            {
                MSAxEntity entity = entityList[i];

                // Each entity is converted as AxdEntity_RouteVersion, whatever configurable type
                // it carries.
                object entityObj = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "AxdEntity_RouteVersion");

                arr.SetValue(entityObj, i);
            }
            // The filled array replaces the document's RouteVersion property. With no entities,
            // the array is zero-length rather than null.
            returnVal.SetPropertyValue("RouteVersion", arr);

            return returnVal;
        }

        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            // A single entity is wrapped in a one-element list, so the result is the same
            // AxdRoutes document shape with a RouteVersion array of length 1.
            return GetEntitiesAsNativeObject(new List<MSAxEntity> { entity }, dynamicProxyAssembly);
        }
    }
}
