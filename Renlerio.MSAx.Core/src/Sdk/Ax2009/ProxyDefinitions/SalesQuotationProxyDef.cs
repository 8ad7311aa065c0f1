/*
 * Describes a sales quotation service to the dynamic proxy machinery: the generated client's class
 * name, the .svc endpoint, the configurable types it serves and the extra methods written into the
 * client source before compilation. Once the proxy assembly is built, it maps configurable types
 * to generated entity classes, wraps the first quotation header of a response (with its lines) as
 * an MSAxEntity, and packs one header entity into a request object. The injected method bodies are
 * source snippets, so names inside them such as find, update, Open and Close resolve only when the
 * proxy is compiled.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts;
namespace Renlerio.MSAx.Core.Sdk.Ax2009.ProxyDefinitions
{
    class SalesQuotationProxyDef : AxDynamicProxyDef
    {
        #region Constants
        /// <summary>
        /// CodeUnitUtil.AddMethod targets the generated class by this name, so it has to match the
        /// client class name in the generated code.
        /// </summary>
        private const string clientTypeName = "ExpSalesQuotationServiceClient";
        #endregion

        #region Proeprties

        public override string ClientTypeName { get { return clientTypeName; } }

        public override string ServiceName { get { return ServiceEndpointName; } }

        /// <summary>
        /// ServiceName returns this constant.
        /// </summary>
        public const string ServiceEndpointName = "ExpSalesQuotationService.svc";

        public override IEnumerable<Renlerio.MPC.Common.Integration.MSAx.MSAxConfigurableType> MSAxConfigurableTypes
        {
            // A new list is built on each read; GetEntityType has a case for each of these four
            // types.
            get { return new List<MSAxConfigurableType> { MSAxConfigurableType.SalesQuotationHeader, MSAxConfigurableType.SalesQuotationLine, MSAxConfigurableType.Assembly, MSAxConfigurableType.AssemblyMaterial }; }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Adds the CreateEntity, GetEntitiesByEntityKey, GetEntity, UpdateEntity, EntityExists
        /// and TestConnection methods to the generated client.
        /// </summary>
        /// <param name="e">BeforeCodeCompilationEventArgs</param>
        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            // Each method below is built the same way: name and return type, parameters, a body
            // snippet, public access, then AddMethod into the class named clientTypeName. The
            // codeMemberMethod variable is reassigned for each one.
            var codeMemberMethod = new CodeMemberMethod
            {
                Name = "CreateEntity",
                ReturnType = new CodeTypeReference(typeof(object))
            };

            // The entity methods take company and messageId as their last two parameters; only the
            // first parameter's type and name vary.
            codeMemberMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject"));
            codeMemberMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            codeMemberMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));

            codeMemberMethod.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The CreateEntity operation is not implemented for sales quotes.\");"));

            codeMemberMethod.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, codeMemberMethod, clientTypeName);

            codeMemberMethod = new CodeMemberMethod
            {
                Name = "GetEntitiesByEntityKey",
                ReturnType = new CodeTypeReference(typeof(object))
            };

            codeMemberMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "recordIds"));
            codeMemberMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            codeMemberMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));

            codeMemberMethod.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The GetEntitiesByEntityKey operation is not implemented for sales quotes.\");"));

            codeMemberMethod.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, codeMemberMethod, clientTypeName);

            codeMemberMethod = new CodeMemberMethod
            {
                Name = "GetEntity",
                ReturnType = new CodeTypeReference(typeof(object))
            };

            codeMemberMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string[]), "searchParams"));
            codeMemberMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            codeMemberMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));

            // The body uses only searchParams[0], as a single equality criterion on
            // SalesQuotationTable.QuotationId; any further elements are ignored, and an empty
            // array fails at run time on the index. For example, searchParams { "Q1" } queries
            // quotations whose QuotationId equals "Q1".
            codeMemberMethod.Statements.Add(new CodeSnippetExpression(@"var query = new QueryCriteria();
                                                CriteriaElement element = new CriteriaElement();
                                                element.DataSourceName =""SalesQuotationTable"";
                                                element.FieldName = ""QuotationId"";
                                                element.Operator = Operator.Equal;
                                                element.Value1 = searchParams[0];
                                                query.CriteriaElement = new[] { element };
                                                var result = find(query);
                                                return result;"));

            codeMemberMethod.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, codeMemberMethod, clientTypeName);

            // No ReturnType is set, so CodeDom emits this method as void.
            codeMemberMethod = new CodeMemberMethod {Name = "UpdateEntity"};

            // FieldDirection.In is CodeDom's default direction, so the parameter is emitted as an
            // ordinary by-value parameter.
            codeMemberMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "salesQuoteObject") { Direction = FieldDirection.In });
            codeMemberMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            codeMemberMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));

            // The object is cast to AxdExpSalesQuotation, and the update is keyed by the
            // QuotationId of the first header row, so the passed object must hold at least one
            // SalesQuotationTable entry.
            codeMemberMethod.Statements.Add(new CodeSnippetExpression(@"var salesQuote =  (AxdExpSalesQuotation)salesQuoteObject; 
                                      update(new []{ new EntityKey{KeyData = new KeyField[] { new KeyField{Field = ""QuotationId"", Value = salesQuote.SalesQuotationTable[0].QuotationId}}}}, salesQuote);"));

            codeMemberMethod.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, codeMemberMethod, clientTypeName);

            codeMemberMethod = new CodeMemberMethod
            {
                Name = "EntityExists",
                ReturnType = new CodeTypeReference(typeof(bool))
            };

            codeMemberMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "entityId"));
            codeMemberMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            codeMemberMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));

            codeMemberMethod.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The EntityExists operation is not implemented for sales quotes.\");"));

            codeMemberMethod.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, codeMemberMethod, clientTypeName);

            // Add a "TestConnection()" method
            codeMemberMethod = new CodeMemberMethod {Name = "TestConnection"};

            // The generated method finishes only if Open completes, and it closes the client right
            // away; any failure in Open comes out as an exception to the caller.
            codeMemberMethod.Statements.Add(new CodeSnippetExpression(
                                                @"Open();
                                       Close();"));
            codeMemberMethod.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, codeMemberMethod, clientTypeName);
        }

        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            // Both header-level types share the quotation table class and both line-level types
            // share the quotation line class. For example, Assembly resolves to
            // AxdEntity_SalesQuotationTable, while a type outside these four falls through to
            // null.
            switch (type)
            {
                case MSAxConfigurableType.SalesQuotationHeader:
                case MSAxConfigurableType.Assembly:
                    return DynamicProxyAssembly.GetType(@"AxdEntity_SalesQuotationTable");
                case MSAxConfigurableType.SalesQuotationLine:
                case MSAxConfigurableType.AssemblyMaterial:
                    return DynamicProxyAssembly.GetType(@"AxdEntity_SalesQuotationLine");
            }
            return null;
        }

        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            // The header list is read by reflection from the response; a null or empty list makes
            // the method return null.
            var headers = responseObject.GetPropertyValue<IList<object>>("SalesQuotationTable");

            if (headers != null && headers.Count > 0)
            {
                // Only the first header is wrapped; any further headers in the response are
                // dropped.
                var entity = new MSAxEntity(MSAxConfigurableType.SalesQuotationHeader, headers[0]);
                // The header's nested lines are read as dynamic values and re-wrapped so each line
                // entity carries the SalesQuotationLine type.
                var lineList = entity.GetDynamicValueList("SalesQuotationLine");
                List<MSAxEntity> lines = new List<MSAxEntity>();
                if (lineList != null && lineList.Any())
                {
                    foreach (var line in lineList)
                    {
                        lines.Add(new MSAxEntity(MSAxConfigurableType.SalesQuotationLine, line.SourceObject));
                    }
                }
                // The line list is set even when no lines came back, so callers get an empty list
                // rather than the original value.
                entity.SetMSAxDynamicValueList("SalesQuotationLine", lines);

                return entity;
            }
            return null;
        }

        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            // The request type is created by reflection, so AxdExpSalesQuotation must exist in the
            // compiled proxy assembly and have a parameterless constructor.
            var requestObject = Activator.CreateInstance(dynamicProxyAssembly.GetType("AxdExpSalesQuotation"));
            var headerInstance = entity.CreateObjectFromDynamicEntity(dynamicProxyAssembly, @"AxdEntity_SalesQuotationTable");
            // SalesQuotationTable is an array property, so a one-element array of its element type
            // is built to hold the single header; lines travel inside the header instance.
            var headerArray = Array.CreateInstance(requestObject.GetType().GetProperty("SalesQuotationTable").PropertyType.GetElementType(), 1);
            headerArray.SetValue(headerInstance, 0);
            requestObject.SetPropertyValue("SalesQuotationTable", headerArray);
            return requestObject;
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
