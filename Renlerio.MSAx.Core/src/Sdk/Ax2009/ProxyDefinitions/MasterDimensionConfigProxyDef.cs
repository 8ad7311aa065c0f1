/*
 * Extends the generated ConfigTableServiceClient and converts configuration records, serving only
 * the Config configurable type. AddExtensionMethods attaches methods written as raw source text to
 * the client before it compiles. The other members work on the compiled proxy assembly and find
 * AxdConfigTable and AxdEntity_ConfigTable by name. GetEntityAsNativeObject builds the
 * AxdConfigTable that the generated CreateEntity casts its argument to, and
 * GetFirstEntityFromResponse pulls the first ConfigTable record from a find result. A
 * configuration is looked up by configuration id together with item id.
 */
using System;
using System.Collections.Generic;
using System.CodeDom;
using System.Reflection;

using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;

namespace Renlerio.MSAx.Core.Sdk.Ax2009.ProxyDefinitions
{
    internal class MasterDimensionConfigProxyDef : AxDynamicProxyDef
    {
        /// <summary>
        /// Generated client class that receives every method from AddExtensionMethods;
        /// ClientTypeName returns the same name.
        /// </summary>
        private const string clientTypeName = "ConfigTableServiceClient";

        public const string ServiceEndpointName = "ConfigTableService.svc";

        public override string ClientTypeName => clientTypeName;

        public override string ServiceName => ServiceEndpointName;

        /// <summary>
        /// Only Config is served, which matches the single case in GetEntityType. Each read creates
        /// a new list.
        /// </summary>
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes
        {
            get
            {
                return new List<MSAxConfigurableType>()
                {
                    MSAxConfigurableType.Config
                };
            }
        }

        /// <summary>
        /// Injects six public methods into ConfigTableServiceClient. Each body is a
        /// CodeSnippetExpression, so its text is not checked until the proxy source compiles.
        /// </summary>
        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            CodeMemberMethod newMethod = new CodeMemberMethod();
            newMethod.Name = "CreateEntity";

            newMethod.ReturnType = new CodeTypeReference(typeof(object));

            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject"));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));

            // Expects an AxdConfigTable, the shape returned by GetEntityAsNativeObject; any other
            // object makes the cast throw at run time.
            newMethod.Statements.Add(new CodeSnippetExpression(@"var nativeObject = (AxdConfigTable)entityObject;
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

            // The generated body only throws NotImplementedException for ConfigTable.
            newMethod.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The GetEntitiesByEntityKey operation is not implemented for ConfigTable.\");"));
            newMethod.Attributes = MemberAttributes.Public;

            CodeUnitUtil.AddMethod(e.CodeCompileUnit, newMethod, clientTypeName);

            //Get the Entity
            newMethod = new CodeMemberMethod();
            newMethod.Name = "GetEntity";
            newMethod.ReturnType = new CodeTypeReference(typeof(object));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string[]), "searchParams")); //configId, itemnumber
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));

            // Adds two Equal criteria on ConfigTable: searchParams[0] goes to ConfigId and
            // searchParams[1] to ItemId. For example, {"C1", "A100"} queries ConfigId = C1 with
            // ItemId = A100. Fewer than two entries throw IndexOutOfRangeException inside the
            // generated method, and extra entries are ignored. The raw find result is returned.
            newMethod.Statements.Add(new CodeSnippetExpression(@"         var query = new QueryCriteria();
                                                CriteriaElement element = new CriteriaElement();
                                                element.DataSourceName = ""ConfigTable"";
                                                element.FieldName = ""ConfigId"";
                                                element.Operator = Operator.Equal;
                                                element.Value1 = searchParams[0];

                                                CriteriaElement element2 = new CriteriaElement();
                                                element2.DataSourceName = ""ConfigTable"";
                                                element2.FieldName = ""ItemId"";
                                                element2.Operator = Operator.Equal;
                                                element2.Value1 = searchParams[1];

                                                query.CriteriaElement = new[] { element, element2 };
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
            // UpdateEntity is generated as void, and like EntityExists below, its body only throws
            // NotImplementedException.
            newMethod.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The UpdateEntity operation is not implemented for ConfigTable.\");"));
            newMethod.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, newMethod, clientTypeName);

            //EntityExists
            newMethod = new CodeMemberMethod();
            newMethod.Name = "EntityExists";
            newMethod.ReturnType = new CodeTypeReference(typeof(bool));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "entityId"));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            newMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            newMethod.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The EntityExists operation is not implemented for ConfigTable.\");"));
            newMethod.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, newMethod, clientTypeName);

            //TestConnection
            newMethod = new CodeMemberMethod();
            newMethod.Name = "TestConnection";
            // TestConnection returns void and lets any exception from Open or Close reach the
            // caller.
            newMethod.Statements.Add(new CodeSnippetExpression(@"Open();
                                       Close();"));
            newMethod.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, newMethod, clientTypeName);
        }

        /// <summary>
        /// Config maps to AxdEntity_ConfigTable. Other types, or an assembly lacking a type with
        /// that exact full name, give null.
        /// </summary>
        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            switch (type)
            {
                case MSAxConfigurableType.Config:
                    return DynamicProxyAssembly.GetType("AxdEntity_ConfigTable");
            }
            return null;
        }

        /// <summary>
        /// Returns the first record of the response's ConfigTable property as a Config entity, or
        /// null when that property is null or empty; later records are not returned.
        /// </summary>
        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            IList<object> entities = responseObject.GetPropertyValue<IList<object>>("ConfigTable", false); //returns and AxdEntity_ConfigTable[]
            if (entities != null && entities.Count > 0)
            {
                var entity = new MSAxEntity(MSAxConfigurableType.Config, entities[0]);

                return entity;
            }

            return null;
        }

        /// <summary>
        /// Builds a new AxdConfigTable whose ConfigTable array property holds exactly one element:
        /// the entity converted to AxdEntity_ConfigTable. The array's element type is read from
        /// that property. A missing AxdConfigTable type makes Activator.CreateInstance throw
        /// ArgumentNullException.
        /// </summary>
        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            object axNativeObject = Activator.CreateInstance(dynamicProxyAssembly.GetType("AxdConfigTable"));
            var entityObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "AxdEntity_ConfigTable");
            Array arrCommerceProductAttributeValue = Array.CreateInstance(axNativeObject.GetType().GetProperty("ConfigTable").PropertyType.GetElementType(), 1);
            // SetValue throws InvalidCastException when the converted object is not assignable to
            // that element type.
            arrCommerceProductAttributeValue.SetValue(entityObject, 0);

            axNativeObject.SetPropertyValue("ConfigTable", arrCommerceProductAttributeValue, false);
            return axNativeObject;
        }
    }
}
