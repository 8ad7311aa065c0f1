/*
 * Maps sales orders and their lines onto a generated sales-order service client. Before
 * compilation, AddExtensionMethods injects methods with snippet bodies into the client type named
 * by ClientTypeName, including an UpdateEntity that keys the update on the order's SalesId. After
 * compilation, GetFirstEntityFromResponse turns the first SalesTable record of a response into an
 * Order entity whose SalesLine list holds OrderLine entities. GetEntityAsNativeObject wraps an
 * Order entity in the AxdSalesOrder document that the generated CreateEntity and UpdateEntity cast
 * to. Type and property names are strings resolved at run time against the generated assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.CodeDom;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;

namespace Renlerio.MSAx.Core.Sdk.Ax2009.ProxyDefinitions
{
    /// <summary>
    /// Proxy definition covering two configurable types, the order header and the order line,
    /// served by one generated client.
    /// </summary>
    class SalesOrderProxyDef:AxDynamicProxyDef
    {
        #region Properties
        /// <summary>
        /// Generated client type that every injected method in this class is added to;
        /// ClientTypeName also returns it.
        /// </summary>
        private const string clientTypeName = "SalesOrderServiceClient";
        public const string ServiceEndpointName = "SalesOrderService.svc";
        public override string ClientTypeName { get { return clientTypeName; } }

        public override string ServiceName { get { return ServiceEndpointName; } }

        /// <summary>
        /// Returns a new two-entry list on each read, Order first and then OrderLine.
        /// </summary>
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes
        {
            get
            {
                return new List<MSAxConfigurableType>
                {
                    MSAxConfigurableType.Order,
                    MSAxConfigurableType.OrderLine
                };
            }
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Creates six CodeDom methods and adds each to the client type through
        /// CodeUnitUtil.AddMethod. The bodies are verbatim snippets that call the generated
        /// client's create, find, update, Open and Close, so they compile only together with that
        /// client.
        /// </summary>
        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            CodeMemberMethod createEntity = new CodeMemberMethod
            {
                Name = "CreateEntity",
                ReturnType = new CodeTypeReference(typeof(object))
            };
            createEntity.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject"));
            createEntity.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            createEntity.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // Casts the argument to AxdSalesOrder, the document GetEntityAsNativeObject builds,
            // and returns the create result. A different argument type fails the cast in the
            // generated code.
            createEntity.Statements.Add(new CodeSnippetExpression(@"var nativeObject = (AxdSalesOrder)entityObject;
                                                           return create(nativeObject);"));
            createEntity.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, createEntity, clientTypeName);


            CodeMemberMethod getEntitiesByEntityKey = new CodeMemberMethod
            {
                Name = "GetEntitiesByEntityKey",
                ReturnType = new CodeTypeReference(typeof(object))
            };
            getEntitiesByEntityKey.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "recordIds"));
            getEntitiesByEntityKey.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            getEntitiesByEntityKey.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            getEntitiesByEntityKey.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The GetEntitiesByEntityKey operation is not implemented for sales orders.\");"));
            getEntitiesByEntityKey.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, getEntitiesByEntityKey, clientTypeName);

            CodeMemberMethod getEntity = new CodeMemberMethod
            {
                Name = "GetEntity",
                ReturnType = new CodeTypeReference(typeof(object))
            };
            getEntity.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string[]), "searchParams"));
            getEntity.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            getEntity.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // Uses a single criterion: SalesId on the SalesTable data source equal to
            // searchParams[0]. Extra elements are ignored, and an empty array makes the generated
            // code throw IndexOutOfRangeException.
            getEntity.Statements.Add(new CodeSnippetExpression(@"         var query = new QueryCriteria();
                                                CriteriaElement element = new CriteriaElement();
                                                element.DataSourceName =""SalesTable"";
                                                element.FieldName = ""SalesId"";
                                                element.Operator = Operator.Equal;
                                                element.Value1 = searchParams[0];
                                                query.CriteriaElement = new[] { element };
                                                var result = find(query);
                                                return result;"));
            getEntity.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, getEntity, clientTypeName);

            // No ReturnType is set, so this method is emitted as void.
            CodeMemberMethod updateEntity = new CodeMemberMethod
            {
                Name = "UpdateEntity"
            };
            updateEntity.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "salesOrderObject") { Direction = FieldDirection.In });
            updateEntity.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            updateEntity.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // Builds one entity key whose only field is SalesId, taken from the first SalesTable
            // element, and sends it with the whole document. The document needs at least one
            // header record, which GetEntityAsNativeObject supplies as a one-element array. For
            // example, a document whose header has SalesId SO-100 updates the order keyed SO-100.
            updateEntity.Statements.Add(new CodeSnippetExpression(@"var salesOrder =  (AxdSalesOrder)salesOrderObject; 
                                      update(new []{ new EntityKey{KeyData = new KeyField[] { new KeyField{Field = ""SalesId"", Value = salesOrder.SalesTable[0].SalesId}}}}, salesOrder);"));
            updateEntity.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, updateEntity, clientTypeName);

            CodeMemberMethod entityExists = new CodeMemberMethod
            {
                Name = "EntityExists",
                ReturnType = new CodeTypeReference(typeof(bool))
            };
            entityExists.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "entityId"));
            entityExists.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            entityExists.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            entityExists.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The EntityExists operation is not implemented for sales orders.\");"));
            entityExists.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, entityExists, clientTypeName);

            CodeMemberMethod testConnection = new CodeMemberMethod
            {
                Name = "TestConnection"
            };
            // Opens and then closes the client; an exception from either call is the only result a
            // caller can observe.
            testConnection.Statements.Add(new CodeSnippetExpression(@"Open();
                                       Close();"));
            testConnection.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, testConnection, clientTypeName);
        }

        /// <summary>
        /// Order resolves to the header type and OrderLine to the line type, both by simple name. A
        /// missing type or any other configurable type returns null.
        /// </summary>
        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            switch (type)
            {
                case MSAxConfigurableType.Order:
                    return DynamicProxyAssembly.GetType("AxdEntity_SalesTable");
                case MSAxConfigurableType.OrderLine:
                    return DynamicProxyAssembly.GetType("AxdEntity_SalesLine");
            }

            return null;
        }

        /// <summary>
        /// Wraps only the first SalesTable record as an Order entity and returns null when the
        /// collection is null or empty.
        /// </summary>
        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            IList<object> salesOrders = responseObject.GetPropertyValue<IList<object>>("SalesTable");

            if (salesOrders != null && salesOrders.Count > 0)
            {
                MSAxEntity salesOrder = new MSAxEntity(MSAxConfigurableType.Order, salesOrders[0]);
                // The raw lines come back as DynamicEntity values. Each SourceObject is rewrapped
                // as an OrderLine entity, keeping the same order. For example, an order with two
                // lines yields two OrderLine entities.
                List<DynamicEntity> salesLines = salesOrder.GetDynamicValueList("SalesLine");
                List<MSAxEntity> orderLines = new List<MSAxEntity>();
                if(salesLines != null && salesLines.Any())
                {
                    foreach (var salesLine in salesLines)
                    {
                        orderLines.Add(new MSAxEntity(MSAxConfigurableType.OrderLine, salesLine.SourceObject));
                    }
                }

                // Runs even when no lines were found, in which case an empty list is passed.
                salesOrder.SetMSAxDynamicValueList("SalesLine", orderLines);
                return salesOrder;

            }

            return null;
        }

        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            object axdSalesorder = Activator.CreateInstance(dynamicProxyAssembly.GetType("AxdSalesOrder"));
            object axdEntitySalesTable = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "AxdEntity_SalesTable");
            // Takes the element type from the SalesTable property's array type, so the one-slot
            // array matches the property exactly and the header entity can be stored in slot 0.
            Array axdEntitySalesTableArray = Array.CreateInstance(axdSalesorder.GetType().GetProperty("SalesTable").PropertyType.GetElementType(), 1);
            axdEntitySalesTableArray.SetValue(axdEntitySalesTable, 0);
            axdSalesorder.SetPropertyValue("SalesTable", axdEntitySalesTableArray);
            return axdSalesorder;
        }

        public override IEnumerable<MSAxEntity> GetEntitiesFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            throw new NotImplementedException();
        }

        public override object GetEntitiesAsNativeObject(IEnumerable<MSAxEntity> entities, Assembly dynamicProxyAssembly)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
