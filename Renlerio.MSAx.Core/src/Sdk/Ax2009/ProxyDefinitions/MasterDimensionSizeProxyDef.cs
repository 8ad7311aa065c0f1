/*
 * Describes the shape of a generated size service client and converts between its documents and
 * MSAxEntity values. Before compilation, AddExtensionMethods adds methods with snippet bodies to
 * the type named by ClientTypeName. Those methods call the client's own create, find, Open and
 * Close. After compilation, the remaining overrides locate AxdInventSize and AxdEntity_InventSize
 * in the generated assembly by name. They either build a one-record document for CreateEntity or
 * read the first record out of a response. The string names used here must match the generated
 * code exactly, because they are resolved only at run time.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.CodeDom;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System.CodeDom.Compiler;

namespace Renlerio.MSAx.Core.Sdk.Ax2009.ProxyDefinitions
{
    /// <summary>
    /// Proxy definition that binds the InventorySizeGroup configurable type to the generated size
    /// service client.
    /// </summary>
    class MasterDimensionSizeProxyDef:AxDynamicProxyDef
    {
        #region Properties
        /// <summary>
        /// Generated client type that receives every injected method in this class; ClientTypeName
        /// also exposes it.
        /// </summary>
        private const string clientTypeName = "InventSizeServiceClient";
        /// <summary>
        /// Public constant, so the endpoint name is available without an instance; ServiceName
        /// returns it as is.
        /// </summary>
        public const string ServiceEndpointName = "InventSizeService.svc";

        public override string ClientTypeName { get { return clientTypeName; } }

        public override string ServiceName { get { return ServiceEndpointName; } }

        /// <summary>
        /// Returns a fresh single-entry list on every read, so changes a caller makes to it are not
        /// seen by later reads.
        /// </summary>
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes
        {
            get
            {
                return new List<MSAxConfigurableType>
                {
                    MSAxConfigurableType.InventorySizeGroup
                };
            }
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Creates six CodeDom methods and registers each with CodeUnitUtil.AddMethod, using the
        /// event's compile unit and the client type name. Each body is a snippet copied verbatim
        /// into the generated source. A snippet therefore compiles only together with the generated
        /// client whose members it calls, and any error appears at that compile step.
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
            // Casts the argument to the generated AxdInventSize document built by
            // GetEntityAsNativeObject and returns the create result. Any other argument type fails
            // the cast inside the generated code.
            createEntity.Statements.Add(new CodeSnippetExpression(@"var nativeObject = (AxdInventSize)entityObject;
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
            getEntitiesByEntityKey.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The GetEntitiesByEntityKey operation is not implemented for InventSize.\");"));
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
            // Filters the InventSize data source on size id equal to searchParams[0] and item id
            // equal to searchParams[1]. An array with fewer than two elements makes the generated
            // code throw IndexOutOfRangeException. For example, {"XL", "ITEM-7"} asks find for
            // size XL of item ITEM-7.
            getEntity.Statements.Add(new CodeSnippetExpression(@"         var query = new QueryCriteria();
                                                CriteriaElement element = new CriteriaElement();
                                                element.DataSourceName = ""InventSize"";
                                                element.FieldName = ""InventSizeId"";
                                                element.Operator = Operator.Equal;
                                                element.Value1 = searchParams[0];

                                                CriteriaElement element2 = new CriteriaElement();
                                                element2.DataSourceName = ""InventSize"";
                                                element2.FieldName = ""ItemId"";
                                                element2.Operator = Operator.Equal;
                                                element2.Value1 = searchParams[1];

                                                query.CriteriaElement = new[] { element, element2 };
                                                var result = find(query);
                                                return result;"));
            getEntity.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, getEntity, clientTypeName);

            // No ReturnType is given, so the generated method returns void.
            CodeMemberMethod updateEntity = new CodeMemberMethod
            {
                Name = "UpdateEntity"
            };
            // Setting FieldDirection.In matches the CodeDom default and emits a plain by-value
            // parameter.
            updateEntity.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject") { Direction = FieldDirection.In });
            updateEntity.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            updateEntity.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            updateEntity.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The UpdateEntity operation is not implemented for InventSize.\");"));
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
            entityExists.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The EntityExists operation is not implemented for InventSize.\");"));
            entityExists.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, entityExists, clientTypeName);

            CodeMemberMethod testConnection = new CodeMemberMethod
            {
                Name = "TestConnection"
            };
            // Opens and then closes the client, so the only observable effect is any exception
            // either call throws.
            testConnection.Statements.Add(new CodeSnippetExpression(@"Open();
                                       Close();"));
            testConnection.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, testConnection, clientTypeName);
        }

        /// <summary>
        /// Resolves the entity type by simple name. Assembly.GetType yields null unless a type with
        /// exactly that full name exists, which requires the generated type to have no namespace.
        /// An unmatched configurable type also returns null.
        /// </summary>
        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            switch (type)
            {
                case MSAxConfigurableType.InventorySizeGroup:
                    return DynamicProxyAssembly.GetType("AxdEntity_InventSize");
            }

            return null;
        }

        /// <summary>
        /// Wraps only the first element of the response's InventSize collection as an
        /// InventorySizeGroup entity, and returns null when that collection is null or empty. For
        /// example, a response with two sizes returns an entity for the first size only.
        /// </summary>
        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            IList<object> inventSizes = responseObject.GetPropertyValue<IList<object>>("InventSize");

            if (inventSizes != null && inventSizes.Count > 0)
            {
                MSAxEntity inventSize = new MSAxEntity(MSAxConfigurableType.InventorySizeGroup, inventSizes[0]);
                return inventSize;

            }

            return null;
        }

        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            // Throws ArgumentNullException from Activator.CreateInstance if AxdInventSize is
            // missing from the assembly.
            object axdInventSize = Activator.CreateInstance(dynamicProxyAssembly.GetType("AxdInventSize"));
            object axdEntityInventSize = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "AxdEntity_InventSize");
            // Derives the array element type from the declared InventSize property, so the
            // one-element array matches the property type and can be assigned to it. SetValue
            // throws InvalidCastException if the converted entity has a different type.
            Array axdEntityInventSizeArray = Array.CreateInstance(axdInventSize.GetType().GetProperty("InventSize").PropertyType.GetElementType(), 1);
            axdEntityInventSizeArray.SetValue(axdEntityInventSize, 0);
            axdInventSize.SetPropertyValue("InventSize", axdEntityInventSizeArray);
            return axdInventSize;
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
