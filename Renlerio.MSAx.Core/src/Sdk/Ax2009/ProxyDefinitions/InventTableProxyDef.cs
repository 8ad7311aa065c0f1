/*
 * Extends the generated ItemServiceClient and converts item records for four configurable item
 * types that all map to the InventTable entity. AddExtensionMethods injects source-text methods
 * into the client before it compiles. After compilation, the other members find AxdItem and
 * AxdEntity_InventTable in the compiled proxy assembly by name. GetEntityAsNativeObject produces
 * the AxdItem document that the generated CreateEntity casts its argument to. Unlike the other two
 * definitions here, the generated EntityExists runs a real query on ItemId.
 */
using System;
using System.Collections.Generic;
using System.CodeDom;
using System.Reflection;

using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;

namespace Renlerio.MSAx.Core.Sdk.Ax2009.ProxyDefinitions
{
    internal class InventTableProxyDef : AxDynamicProxyDef
    {
        /// <summary>
        /// Class name of the generated client that every injected method is attached to;
        /// ClientTypeName also returns it.
        /// </summary>
        private const string clientTypeName = "ItemServiceClient";

        public const string ServiceEndpointName = "ItemService.svc";

        public override string ServiceName => ServiceEndpointName;

        public override string ClientTypeName => clientTypeName;

        /// <summary>
        /// BasicItem, UOMItem, Item and DevelopmentItem all go through this one service, and
        /// GetEntityType maps each of them to the same entity type. A new list is built on every
        /// read.
        /// </summary>
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes
        {
            get
            {
                return new List<MSAxConfigurableType>()
                {
                    MSAxConfigurableType.BasicItem,
                    MSAxConfigurableType.UOMItem,
                    MSAxConfigurableType.Item,
                    MSAxConfigurableType.DevelopmentItem
                };
            }
        }


        /// <summary>
        /// Adds CreateEntity, GetEntitiesByEntityKey, GetEntity, UpdateEntity, EntityExists and
        /// TestConnection to ItemServiceClient. The bodies are verbatim source text, so names such
        /// as AxdItem, QueryCriteria or find are checked only when the generated proxy compiles.
        /// </summary>
        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            CodeMemberMethod newMethod = new CodeMemberMethod();
            newMethod.Name = "CreateEntity";

            newMethod.ReturnType = new CodeTypeReference(typeof(object));

            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject"));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));

            // The argument must be an AxdItem, such as the one GetEntityAsNativeObject returns;
            // any other object fails the cast at run time.
            newMethod.Statements.Add(new CodeSnippetExpression(@"var nativeObject = (AxdItem)entityObject;
                                                           return create(nativeObject);"));

            newMethod.Attributes = MemberAttributes.Public;

            CodeUnitUtil.AddMethod(e.CodeCompileUnit, newMethod, clientTypeName);

            //GetEntitiesByEntityKey method
            newMethod = new CodeMemberMethod();
            newMethod.Name = "GetEntitiesByEntityKey";

            newMethod.ReturnType = new CodeTypeReference(typeof(object));

            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "recordIds"));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));

            // The generated method only throws NotImplementedException for InventTable.
            newMethod.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The GetEntitiesByEntityKey operation is not implemented for InventTable.\");"));
            newMethod.Attributes = MemberAttributes.Public;

            CodeUnitUtil.AddMethod(e.CodeCompileUnit, newMethod, clientTypeName);

            //Get the Entity
            newMethod = new CodeMemberMethod();
            newMethod.Name = "GetEntity";
            newMethod.ReturnType = new CodeTypeReference(typeof(object));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string[]), "searchParams"));//itemNumber
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));

            // Looks up by item number alone: searchParams[0] becomes one Equal criterion on
            // InventTable.ItemId, and later entries are ignored. For {"A100"} the query is ItemId
            // = A100. An empty array throws IndexOutOfRangeException in the generated code. The
            // raw find result is returned.
            newMethod.Statements.Add(new CodeSnippetExpression(@"         var query = new QueryCriteria();
                                                CriteriaElement element = new CriteriaElement();
                                                element.DataSourceName = ""InventTable"";
                                                element.FieldName = ""ItemId"";
                                                element.Operator = Operator.Equal;
                                                element.Value1 = searchParams[0];

                                                query.CriteriaElement = new[] { element };
                                                var result = find(query);
                                                return result;"));
            newMethod.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, newMethod, clientTypeName);

            //Update existing entity method
            newMethod = new CodeMemberMethod();
            newMethod.Name = "UpdateEntity";
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject") { Direction = FieldDirection.In });
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // UpdateEntity has no ReturnType, so it is generated as void, and its body only
            // throws.
            newMethod.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The UpdateEntity operation is not implemented for InventTable.\");"));
            newMethod.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, newMethod, clientTypeName);

            //EntityExists
            newMethod = new CodeMemberMethod();
            newMethod.Name = "EntityExists";
            newMethod.ReturnType = new CodeTypeReference(typeof(bool));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "entityId"));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // Runs the same single ItemId query as GetEntity, but with entityId, and reduces the
            // result to a bool. It returns true only when find returns an object whose InventTable
            // array is non-null and has at least one record; a result whose InventTable has length
            // 0 gives false. The snippet reads result.InventTable directly, so it compiles only if
            // find's generated return type has that property.
            newMethod.Statements.Add(new CodeSnippetExpression(@"var query = new QueryCriteria();
                                                           CriteriaElement element = new CriteriaElement();
                                                           element.DataSourceName = ""InventTable"";
                                                           element.FieldName = ""ItemId"";
                                                           element.Operator = Operator.Equal;
                                                           element.Value1 = entityId;

                                                           query.CriteriaElement = new[] { element };
                                                           var result = find(query);
                                                           return result != null && result.InventTable != null && result.InventTable.Length > 0;"));
            newMethod.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, newMethod, clientTypeName);

            //TestConnection
            newMethod = new CodeMemberMethod();
            newMethod.Name = "TestConnection";
            // TestConnection returns void. An exception from Open or Close propagates, so
            // returning normally means both calls succeeded.
            newMethod.Statements.Add(new CodeSnippetExpression(@"Open();
                                       Close();"));
            newMethod.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, newMethod, clientTypeName);
        }

        /// <summary>
        /// All four item types resolve to AxdEntity_InventTable. Any other type, or a proxy
        /// assembly without a type of that exact full name, yields null.
        /// </summary>
        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            switch(type)
            {
                case MSAxConfigurableType.BasicItem:
                case MSAxConfigurableType.UOMItem:
                case MSAxConfigurableType.DevelopmentItem:
                case MSAxConfigurableType.Item:
                    return DynamicProxyAssembly.GetType("AxdEntity_InventTable");
            }
            return null;
        }

        /// <summary>
        /// Takes only the first record of the response's InventTable property, or returns null when
        /// that property is null or empty. The entity is tagged BasicItem whichever of the four
        /// item types was queried.
        /// </summary>
        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            IList<object> entities = responseObject.GetPropertyValue<IList<object>>("InventTable", false); //returns and AxdEntity_InventTable[]
            if (entities != null && entities.Count > 0)
            {
                var entity = new MSAxEntity(MSAxConfigurableType.BasicItem, entities[0]);

                return entity;
            }

            return null;
        }
        /// <summary>
        /// Wraps one converted AxdEntity_InventTable in a new AxdItem and returns the AxdItem for
        /// use with CreateEntity. The entity sits in a one-element array whose element type comes
        /// from AxdItem's InventTable property. A missing AxdItem type makes
        /// Activator.CreateInstance throw ArgumentNullException.
        /// </summary>
        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {

            object axNativeObject = Activator.CreateInstance(dynamicProxyAssembly.GetType("AxdItem"));
            var entityObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "AxdEntity_InventTable");
            Array arrCommerceProductAttributeValue = Array.CreateInstance(axNativeObject.GetType().GetProperty("InventTable").PropertyType.GetElementType(), 1);
            // SetValue throws InvalidCastException when the converted object does not fit the
            // array's element type.
            arrCommerceProductAttributeValue.SetValue(entityObject, 0);

            axNativeObject.SetPropertyValue("InventTable", arrCommerceProductAttributeValue, false);
            return axNativeObject;
        }
    }
}
