/*
 * Extends the generated InventDimCombinationServiceClient and converts its records.
 * AddExtensionMethods builds CodeDom methods whose bodies are raw C# source text and attaches them
 * to that client class before compilation. After compilation, the other members look up generated
 * types by name in the compiled proxy assembly. GetEntityAsNativeObject wraps one entity in the
 * AxdInventDimCombination document that the generated CreateEntity casts its argument to.
 * GetFirstEntityFromResponse reads back the first record of a find result. The generated
 * GetEntitiesByEntityKey, UpdateEntity and EntityExists bodies only throw NotImplementedException.
 */
using System.Collections.Generic;

using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System;
using System.Reflection;
using System.CodeDom;

namespace Renlerio.MSAx.Core.Sdk.Ax2009.ProxyDefinitions
{
    internal class InventDimCombinationProxy : AxDynamicProxyDef
    {
        /// <summary>
        /// Name of the generated client class. AddExtensionMethods passes it to
        /// CodeUnitUtil.AddMethod for each new method, so every injected method is attached to the
        /// class with this name. ClientTypeName returns the same value.
        /// </summary>
        private const string clientTypeName = "InventDimCombinationServiceClient";

        /// <summary>
        /// As a public const, it can be read without an instance of this class; ServiceName returns
        /// it.
        /// </summary>
        public const string ServiceEndpointName = "InventDimCombinationService.svc";

        public override string ClientTypeName => clientTypeName;

        public override string ServiceName => ServiceEndpointName;

        /// <summary>
        /// Builds a new one-element list on every read. This definition serves only
        /// DCP_InventDimCombination, which matches the single case in GetEntityType.
        /// </summary>
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes
        {
            get
            {
                return new List<MSAxConfigurableType>()
                {
                    MSAxConfigurableType.DCP_InventDimCombination
                };
            }
        }

        /// <summary>
        /// Adds six public methods to the generated client. Each body is a CodeSnippetExpression,
        /// whose text is copied verbatim into the generated source. Wrong type or member names in
        /// that text therefore show up only as errors when the proxy compiles. The same newMethod
        /// variable is reassigned for each method after AddMethod has taken the previous one.
        /// </summary>
        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            CodeMemberMethod newMethod = new CodeMemberMethod();
            newMethod.Name = "CreateEntity";

            newMethod.ReturnType = new CodeTypeReference(typeof(object));

            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject"));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));

            // The cast expects the AxdInventDimCombination that GetEntityAsNativeObject builds;
            // any other object makes the generated method throw InvalidCastException at run time.
            newMethod.Statements.Add(new CodeSnippetExpression(@"var nativeObject = (AxdInventDimCombination)entityObject;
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

            // The generated body only throws NotImplementedException, so every call to this
            // operation for InventDimCombination ends in that exception.
            newMethod.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The GetEntitiesByEntityKey operation is not implemented for InventDimCombination.\");"));
            newMethod.Attributes = MemberAttributes.Public;

            CodeUnitUtil.AddMethod(e.CodeCompileUnit, newMethod, clientTypeName);

            //Get the Entity
            newMethod = new CodeMemberMethod();
            newMethod.Name = "GetEntity";
            newMethod.ReturnType = new CodeTypeReference(typeof(object));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string[]), "searchParams"));//configId, colorId, sizeId, ItemId
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));

            // Builds one QueryCriteria with four Equal criteria on InventDimCombination, takes
            // searchParams by position and returns whatever find returns. For example, {"C1",
            // "Red", "M", "A100"} gives ConfigId = C1, InventColorId = Red, InventSizeId = M and
            // ItemId = A100. An array with fewer than four entries throws IndexOutOfRangeException
            // inside the generated method, and entries after the fourth are ignored.
            newMethod.Statements.Add(new CodeSnippetExpression(@"         var query = new QueryCriteria();
                                                CriteriaElement element = new CriteriaElement();
                                                element.DataSourceName = ""InventDimCombination"";
                                                element.FieldName = ""ConfigId"";
                                                element.Operator = Operator.Equal;
                                                element.Value1 = searchParams[0];

                                                CriteriaElement element2 = new CriteriaElement();
                                                element2.DataSourceName = ""InventDimCombination"";
                                                element2.FieldName = ""InventColorId"";
                                                element2.Operator = Operator.Equal;
                                                element2.Value1 = searchParams[1];

                                                CriteriaElement element3 = new CriteriaElement();
                                                element3.DataSourceName = ""InventDimCombination"";
                                                element3.FieldName = ""InventSizeId"";
                                                element3.Operator = Operator.Equal;
                                                element3.Value1 = searchParams[2];

                                                CriteriaElement element4 = new CriteriaElement();
                                                element4.DataSourceName = ""InventDimCombination"";
                                                element4.FieldName = ""ItemId"";
                                                element4.Operator = Operator.Equal;
                                                element4.Value1 = searchParams[3];

                                                query.CriteriaElement = new[] { element, element2, element3, element4 };
                                                var result = find(query);
                                                return result;"));
            newMethod.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, newMethod, clientTypeName);


            //Update existing entity method
            newMethod = new CodeMemberMethod();
            newMethod.Name = "UpdateEntity";
            // No ReturnType is set, so UpdateEntity is generated as void. Direction In matches the
            // parameter default.
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject") { Direction = FieldDirection.In });
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            newMethod.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The UpdateEntity operation is not implemented for InventDimCombination.\");"));
            newMethod.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, newMethod, clientTypeName);

            //EntityExists
            newMethod = new CodeMemberMethod();
            newMethod.Name = "EntityExists";
            newMethod.ReturnType = new CodeTypeReference(typeof(bool));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "entityId"));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // As with UpdateEntity, this body only throws, so callers cannot check for an existing
            // combination through this client.
            newMethod.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The EntityExists operation is not implemented for InventDimCombination.\");"));
            newMethod.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, newMethod, clientTypeName);

            //TestConnection
            newMethod = new CodeMemberMethod();
            newMethod.Name = "TestConnection";
            // TestConnection returns void. Any exception from Open or Close reaches the caller, so
            // a normal return means both calls succeeded.
            newMethod.Statements.Add(new CodeSnippetExpression(@"Open();
                                       Close();"));
            newMethod.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, newMethod, clientTypeName);
        }

        /// <summary>
        /// Assembly.GetType needs the exact full name and returns null when no type matches. The
        /// lookup therefore succeeds only if the proxy declares AxdEntity_InventDimCombination
        /// outside any namespace. Any other configurable type also yields null.
        /// </summary>
        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            switch (type)
            {
                case MSAxConfigurableType.DCP_InventDimCombination:
                    return DynamicProxyAssembly.GetType("AxdEntity_InventDimCombination");
            }
            return null;
        }

        /// <summary>
        /// Wraps the first element of the response's InventDimCombination property as a
        /// DCP_InventDimCombination entity. It returns null when that property is null or empty,
        /// and any further records are dropped.
        /// </summary>
        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            IList<object> entities = responseObject.GetPropertyValue<IList<object>>("InventDimCombination", false); //returns and AxdEntity_InventDimCombination[]
            if (entities != null && entities.Count > 0)
            {
                var entity = new MSAxEntity(MSAxConfigurableType.DCP_InventDimCombination, entities[0]);

                return entity;
            }

            return null;
        }

        /// <summary>
        /// Builds a new AxdInventDimCombination whose InventDimCombination array property holds
        /// exactly one element: the entity converted to AxdEntity_InventDimCombination. If
        /// AxdInventDimCombination is missing from the assembly, GetType returns null and
        /// Activator.CreateInstance throws ArgumentNullException.
        /// </summary>
        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            object axNativeObject = Activator.CreateInstance(dynamicProxyAssembly.GetType("AxdInventDimCombination"));
            var entityObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "AxdEntity_InventDimCombination");
            // The element type is read from the property itself, so the one-slot array matches the
            // property's declared array type.
            Array arrCommerceProductAttributeValue = Array.CreateInstance(axNativeObject.GetType().GetProperty("InventDimCombination").PropertyType.GetElementType(), 1);
            // SetValue throws InvalidCastException if the converted object is not assignable to
            // that element type.
            arrCommerceProductAttributeValue.SetValue(entityObject, 0);

            axNativeObject.SetPropertyValue("InventDimCombination", arrCommerceProductAttributeValue, false);
            return axNativeObject;
        }
    }
}
