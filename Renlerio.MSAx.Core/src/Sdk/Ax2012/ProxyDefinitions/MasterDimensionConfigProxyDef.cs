/*
 * Ties the product master configuration dimension to the master-dimension value service client and
 * serves as the base for the color, size and style definitions, which reuse its client name.
 * AddExtensionMethods generates the client's members, among them CreateEntity and TestConnection.
 * GetEntityAsNativeObject wraps one converted record in an AxdEcoResProductMasterDimValue for
 * CreateEntity to cast. GetFirstEntityFromResponse takes the first MasterDim record from a
 * response and tags it ProductMasterConfig. Subclasses override the record type names and tags but
 * keep the wrapper type and the MasterDim property.
 */
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using CodeDom = System.CodeDom;

namespace Renlerio.MSAx.Core.Sdk.Ax2012.ProxyDefinitions
{
    class MasterDimensionConfigProxyDef : AxDynamicProxyDef
    {
        /// <summary>
        /// Client type name shared by this class and its color, size and style subclasses, none of
        /// which override ClientTypeName.
        /// </summary>
        private const String ServiceName = "EcoResProductMasterDimValueServiceClient";
        public override string ClientTypeName
        {
            get
            {
                return ServiceName;
            }
        }

        /// <summary>
        /// A new list is built on each read and holds only ProductMasterConfig; each subclass
        /// replaces it with its own dimension.
        /// </summary>
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes
        {
            get
            {
                return new List<MSAxConfigurableType>() { MSAxConfigurableType.ProductMasterConfig };
            }
        }

        /// <summary>
        /// The color, size and style subclasses override this as empty, so these members are
        /// generated only through this class for the client they share. The bodies are snippet
        /// text, checked only when the proxy compiles.
        /// </summary>
        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            CodeDom.CodeMemberMethod createEntity = new CodeDom.CodeMemberMethod();
            createEntity.Name = "CreateEntity";
            createEntity.ReturnType = new CodeDom.CodeTypeReference(typeof(object));
            createEntity.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(object), "entityObject"));
            createEntity.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string), "company"));
            createEntity.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // The generated CreateEntity casts to AxdEcoResProductMasterDimValue, the wrapper that
            // GetEntityAsNativeObject builds here and in each subclass, so one create call serves
            // configuration, color, size and style. Any other object throws InvalidCastException.
            createEntity.Statements.Add(new CodeDom.CodeSnippetExpression(@"CallContext context = new CallContext();
                                                           context.Company = company;
                                                           context.MessageId = messageId;
                                                           var nativeObject = (AxdEcoResProductMasterDimValue)entityObject;
                                                           return create(context, nativeObject);"));
            // Public so callers of the compiled client can reach it; CodeDom members are private
            // unless set otherwise.
            createEntity.Attributes = CodeDom.MemberAttributes.Public;
            e.CodeCompileUnit.AddMethod(createEntity, ServiceName);


            CodeDom.CodeMemberMethod getEntitiesByEntityKey = new CodeDom.CodeMemberMethod();
            getEntitiesByEntityKey.Name = "GetEntitiesByEntityKey";
            getEntitiesByEntityKey.ReturnType = new CodeDom.CodeTypeReference(typeof(object));
            getEntitiesByEntityKey.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(object), "recordIds"));
            getEntitiesByEntityKey.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string), "company"));
            getEntitiesByEntityKey.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string), "messageId"));
            getEntitiesByEntityKey.Statements.Add(new CodeDom.CodeSnippetExpression(@"throw new NotImplementedException(""The GetEntitiesByEntityKey operation is not implemented for MasterDimensionConfig."");"));
            getEntitiesByEntityKey.Attributes = CodeDom.MemberAttributes.Public;
            e.CodeCompileUnit.AddMethod(getEntitiesByEntityKey, ServiceName);

            CodeDom.CodeMemberMethod getEntityByKeyWord = new CodeDom.CodeMemberMethod();
            getEntityByKeyWord.Name = "GetEntity";
            getEntityByKeyWord.ReturnType = new CodeDom.CodeTypeReference(typeof(object));
            getEntityByKeyWord.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string[]), "searchParams"));
            getEntityByKeyWord.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string), "company"));
            getEntityByKeyWord.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string), "messageId"));
            getEntityByKeyWord.Statements.Add(new CodeDom.CodeSnippetExpression(@"throw new NotImplementedException(""The GetEntity operation is not implemented for MasterDimensionConfig."");"));
            getEntityByKeyWord.Attributes = CodeDom.MemberAttributes.Public;
            e.CodeCompileUnit.AddMethod(getEntityByKeyWord, ServiceName);

            CodeDom.CodeMemberMethod updateEntity = new CodeDom.CodeMemberMethod();
            updateEntity.Name = "UpdateEntity";
            updateEntity.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(object), "entityObject") { Direction = CodeDom.FieldDirection.In });
            updateEntity.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string), "company"));
            updateEntity.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string), "messageId"));
            updateEntity.Statements.Add(new CodeDom.CodeSnippetExpression(@"throw new NotImplementedException(""The UpdateEntity operation is not implemented for MasterDimensionConfig."");"));
            updateEntity.Attributes = CodeDom.MemberAttributes.Public;
            e.CodeCompileUnit.AddMethod(updateEntity, ServiceName);

            CodeDom.CodeMemberMethod entityExists = new CodeDom.CodeMemberMethod();
            entityExists.Name = "EntityExists";
            entityExists.ReturnType = new CodeDom.CodeTypeReference(typeof(bool));
            entityExists.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string), "objectId"));
            entityExists.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string), "company"));
            entityExists.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string), "messageId"));
            entityExists.Statements.Add(new CodeDom.CodeSnippetExpression(@"throw new NotImplementedException(""The EntityExists operation is not implemented for MasterDimensionConfig. Use ItemValidationService instead."");"));
            entityExists.Attributes = CodeDom.MemberAttributes.Public;
            e.CodeCompileUnit.AddMethod(entityExists, ServiceName);

            // The generated TestConnection opens and then closes the client, so a connection
            // failure surfaces as an exception and success returns nothing.
            CodeDom.CodeMemberMethod testConnection = new CodeDom.CodeMemberMethod();
            testConnection.Name = "TestConnection";
            testConnection.Statements.Add(new CodeDom.CodeSnippetExpression(@"Open();
                                       Close();"));
            testConnection.Attributes = CodeDom.MemberAttributes.Public;
            e.CodeCompileUnit.AddMethod(testConnection, ServiceName);
        }
        
        /// <summary>
        /// Record type for configurations. The type argument is ignored, and each subclass returns
        /// its own record type name.
        /// </summary>
        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            return DynamicProxyAssembly.GetType("AxdEntity_MasterDim_EcoResProductMasterConfiguration");
        }

        /// <summary>
        /// Null when MasterDim is null or empty; otherwise only the first record is wrapped, tagged
        /// ProductMasterConfig.
        /// </summary>
        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            var entitiesWrapper = Extensions.GetPropertyValue<IList<object>>(responseObject, "MasterDim");
            if (entitiesWrapper != null && entitiesWrapper.Count > 0)
            {
                MSAxEntity entity = new MSAxEntity(MSAxConfigurableType.ProductMasterConfig, entitiesWrapper[0]);
                return entity;
            }

            return null;
        }

        /// <summary>
        /// Builds the wrapper that the generated CreateEntity casts: a new
        /// AxdEcoResProductMasterDimValue whose MasterDim array holds the one converted
        /// configuration record.
        /// </summary>
        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            var axdMasterDimValueType = dynamicProxyAssembly.GetType("AxdEcoResProductMasterDimValue");
            var axdMasterDimValue = Activator.CreateInstance(axdMasterDimValueType);

            var masterDim = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "AxdEntity_MasterDim_EcoResProductMasterConfiguration");

            // Reading the element type from the MasterDim property makes the one-slot array match
            // its declared type, so the reflection set below accepts it.
            var masterDimArray = Array.CreateInstance(axdMasterDimValue.GetType().GetProperty("MasterDim").PropertyType.GetElementType(), 1);
            masterDimArray.SetValue(masterDim, 0);

            Extensions.SetPropertyValue(axdMasterDimValue, "MasterDim", masterDimArray);

            return axdMasterDimValue;
        }

        public override IEnumerable<MSAxEntity> GetEntitiesFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            throw new NotImplementedException();
        }

        public override object GetEntitiesAsNativeObject(IEnumerable<MSAxEntity> entities, Assembly dynamicProxyAssembly)
        {
            throw new NotImplementedException();
        }
    }
}
