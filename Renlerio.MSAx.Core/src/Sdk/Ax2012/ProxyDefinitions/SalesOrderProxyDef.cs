/*
 * Adds sales order operations to the generated SalesOrderServiceClient and converts between its
 * AxdSalesOrder documents and MSAxEntity objects. AddExtensionMethods builds each operation as a
 * CodeDom method whose body is a raw source snippet and attaches it to the client class before the
 * proxy is compiled, so the snippets bind to that class's CallContext, create, find and update
 * members. Once the proxy is compiled, GetEntityType resolves the header and line types from the
 * compiled assembly. GetEntityAsNativeObject turns one header entity into the document that
 * CreateEntity and UpdateEntity cast to, and GetFirstEntityFromResponse turns a find result back
 * into a header entity with typed lines.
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
    /// <summary>
    /// Describes the sales order service client: only create, find, update by SalesId and the
    /// connection test are wired up, and only single-order conversions are supported.
    /// </summary>
    class SalesOrderProxyDef : AxDynamicProxyDef
    {
        /// <summary>
        /// AddMethod is given this name as the target type for every injected method, so it must
        /// equal the generated client's class name.
        /// </summary>
        const string SalesOrderServiceName = "SalesOrderServiceClient";
        public override string ClientTypeName => SalesOrderServiceName;
        /// <summary>
        /// A fresh two-element list on each read: headers and lines, the same two types
        /// GetEntityType resolves.
        /// </summary>
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes => new List<MSAxConfigurableType> { MSAxConfigurableType.SalesOrderTable, MSAxConfigurableType.SalesOrderLine };

        /// <summary>
        /// Each block below assigns a new CodeMemberMethod to the reused method variable, so one
        /// operation's parameters and statements never carry into the next. No namespace imports
        /// are added here because none of these snippets use LINQ or the non-generic Array.
        /// </summary>
        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {

            //CreateEntity
            CodeMemberMethod method = new CodeMemberMethod();
            method.Name = "CreateEntity";
            // The object return type keeps generated types out of the signature; the snippet hands
            // back whatever create returns.
            method.ReturnType = new CodeTypeReference(typeof(object));
            // Each injected operation takes its own argument first, then company and messageId,
            // which the service-calling snippets copy into a new CallContext on every call.
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // The cast throws unless the object is the native AxdSalesOrder document built by
            // GetEntityAsNativeObject.
            method.Statements.Add(new CodeSnippetExpression(@"CallContext context = new CallContext();
                                                           context.Company = company;
                                                           context.MessageId = messageId;
                                                           var nativeObject = (AxdSalesOrder)entityObject;
                                                           return create(context, nativeObject);"));

            // Assigning Public replaces CodeDom's default member attributes, which would otherwise
            // make the method private.
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, SalesOrderServiceName);

            //GetEntitiesByEntityKey
            method = new CodeMemberMethod();
            method.Name = "GetEntitiesByEntityKey";
            method.ReturnType = new CodeTypeReference(typeof(object));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "recordIds"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // Reading orders by entity key throws on every call for sales orders, so GetEntity is
            // the only lookup operation here.
            method.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The GetEntitiesByEntityKey operation is not implemented for sales orders.\");"));
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, SalesOrderServiceName);

            //GetEntity
            method = new CodeMemberMethod();
            method.Name = "GetEntity";
            method.ReturnType = new CodeTypeReference(typeof(object));
            // For sales orders searchParams[0] holds the SalesId; for example, an array of "SO-1"
            // and "SO-2" searches for SO-1 alone.
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string[]), "searchParams"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // Looks up the order by equality on SalesId in the SalesTable data source, using only
            // the first search parameter.
            method.Statements.Add(new CodeSnippetExpression(@"CallContext context = new CallContext();
                                                context.Company = company;
                                                context.MessageId = messageId;
                                                var query = new QueryCriteria();
                                                CriteriaElement element = new CriteriaElement();
                                                element.DataSourceName =""SalesTable"";
                                                element.FieldName = ""SalesId"";
                                                element.Operator = Operator.Equal;
                                                element.Value1 = searchParams[0];
                                                query.CriteriaElement = new[] { element };
                                                var result = find(context, query);
                                                return result;"));
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, SalesOrderServiceName);


            //UpdateEntity
            method = new CodeMemberMethod();
            // No ReturnType is set, so CodeDom emits a void method and the response of update is
            // not passed back to the caller.
            method.Name = "UpdateEntity";
            // FieldDirection.In is CodeDom's default, so this adds no modifier; the object must be
            // the AxdSalesOrder document, or the snippet's cast throws before any service call.
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "salesOrderObject") { Direction = FieldDirection.In });
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // The update key is taken from the first SalesTable element, so the document must hold
            // at least one header with SalesId set; otherwise indexing throws or the key is empty.
            method.Statements.Add(new CodeSnippetExpression(@"var salesOrder =  (AxdSalesOrder)salesOrderObject; 
                                      CallContext context = new CallContext();
                                      context.Company = company;
                                      context.MessageId = messageId;
                                      update(context, new []{ new EntityKey{KeyData = new KeyField[] { new KeyField{Field = ""SalesId"", Value = salesOrder.SalesTable[0].SalesId}}}}, salesOrder);"));
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, SalesOrderServiceName);

            //EntityExists
            method = new CodeMemberMethod();
            method.Name = "EntityExists";
            method.ReturnType = new CodeTypeReference(typeof(bool));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "entityId"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // Existence checks throw on every call for sales orders, so EntityExists cannot decide
            // between create and update for this client.
            method.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The EntityExists operation is not implemented for sales orders.\");"));
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, SalesOrderServiceName);

            //TestConnection
            method = new CodeMemberMethod();
            method.Name = "TestConnection";
            // No company or context is involved: the test succeeds when Open returns and Close
            // completes without an exception.
            method.Statements.Add(new CodeSnippetExpression(@"Open();
                                       Close();"));
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, SalesOrderServiceName);
        }

        /// <summary>
        /// Types are looked up by their generated names in the compiled proxy assembly;
        /// Assembly.GetType returns null for an absent name, and any configurable type besides the
        /// two listed also gives null.
        /// </summary>
        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            switch (type)
            {
                case MSAxConfigurableType.SalesOrderTable:
                    return DynamicProxyAssembly.GetType("AxdEntity_SalesTable");
                case MSAxConfigurableType.SalesOrderLine:
                    return DynamicProxyAssembly.GetType("AxdEntity_SalesLine");
            }
            return null;
        }

        /// <summary>
        /// Wraps each header's lines as SalesOrderLine entities and stores them back under
        /// SalesLine, so callers see typed lines. When a header has no lines, an empty list is
        /// still set, never null. Only the first header is used.
        /// </summary>
        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            // Only the SalesTable property of the response is read; a null or empty list yields
            // null rather than an entity.
            IList<object> entities = responseObject.GetPropertyValue<IList<object>>("SalesTable");
            if (entities != null && entities.Count > 0)
            {
                // Example: a response with two headers, the first holding three lines, gives one
                // SalesOrderTable entity carrying three SalesOrderLine entities, and the second
                // header is dropped.
                MSAxEntity returnVal = new MSAxEntity(MSAxConfigurableType.SalesOrderTable, entities[0]);
                // GetDynamicValueList yields plain DynamicEntity values for the header's SalesLine
                // field; the loop rewraps each one's SourceObject as an MSAxEntity tagged
                // SalesOrderLine.
                List<DynamicEntity> lineEntities = returnVal.GetDynamicValueList("SalesLine");
                List<MSAxEntity> axLines = new List<MSAxEntity>();
                if (lineEntities != null && lineEntities.Any())
                {
                    foreach (var lineEntity in lineEntities)
                    {
                        axLines.Add(new MSAxEntity(MSAxConfigurableType.SalesOrderLine, lineEntity.SourceObject));
                    }
                }
                returnVal.SetMSAxDynamicValueList("SalesLine", axLines);
                return returnVal;
            }
            return null;
        }

        /// <summary>
        /// Always produces exactly one SalesTable element; lines travel inside the converted header
        /// entity.
        /// </summary>
        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            // The document is created by reflection; if the compiled assembly has no AxdSalesOrder
            // type, GetType returns null and CreateInstance throws.
            object returnVal = Activator.CreateInstance(dynamicProxyAssembly.GetType("AxdSalesOrder"));

            // The target type name is fixed, so the entity's configurable type does not choose
            // which generated class it is converted into.
            object entityObj = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "AxdEntity_SalesTable");

            // The element type comes from the generated SalesTable property, so the one-element
            // array fits the proxy's declared type.
            Array arr = Array.CreateInstance(returnVal.GetType().GetProperty("SalesTable").PropertyType.GetElementType(), 1);

            arr.SetValue(entityObj, 0);

            // The document's SalesTable becomes exactly this one header, the element whose SalesId
            // the injected UpdateEntity uses as the update key.
            returnVal.SetPropertyValue("SalesTable", arr);

            return returnVal;
        }

        /// <summary>
        /// Reading several orders from a response throws for sales orders;
        /// GetFirstEntityFromResponse is the conversion this client supports.
        /// </summary>
        public override IEnumerable<MSAxEntity> GetEntitiesFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Converting several orders into one document throws; GetEntityAsNativeObject handles the
        /// single-order case.
        /// </summary>
        public override object GetEntitiesAsNativeObject(IEnumerable<MSAxEntity> entities, Assembly dynamicProxyAssembly)
        {
            throw new NotImplementedException();
        }
    }
}
