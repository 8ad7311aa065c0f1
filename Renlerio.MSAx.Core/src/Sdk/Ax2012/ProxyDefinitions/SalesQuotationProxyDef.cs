/*
 * Adds sales quotation operations to the generated SalesSalesQuotationServiceClient and converts
 * between its AxdSalesQuotation documents and MSAxEntity objects. AddExtensionMethods attaches
 * CodeDom methods with raw source bodies to the client class before compilation, so the snippets
 * bind to that class's CallContext, find and update members. After compilation, GetEntityType maps
 * plain and Update configurable types to the same generated header and line classes. A
 * read-change-write round trip can run through GetEntity and GetFirstEntityFromResponse, then
 * GetEntityAsNativeObject and UpdateEntity, since the document built by the third is the one the
 * fourth casts and reads its key from.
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
    /// Describes the sales quotation service client: find and update by QuotationId and the
    /// connection test are usable; creating quotes and reading them by key always throw.
    /// </summary>
    class SalesQuotationProxyDef : AxDynamicProxyDef
    {
        /// <summary>
        /// Must match the generated client class name exactly, since methods are injected by this
        /// name.
        /// </summary>
        const string SalesQuotationServiceName = "SalesSalesQuotationServiceClient";
        /// <summary>
        /// Returning the constant keeps the injection target and the reported client name
        /// identical.
        /// </summary>
        public override string ClientTypeName => SalesQuotationServiceName;
        /// <summary>
        /// The Update variants share entity types with their base types; see GetEntityType.
        /// </summary>
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes => new List<MSAxConfigurableType> { MSAxConfigurableType.SalesQuotationTable, MSAxConfigurableType.SalesQuotationLine, MSAxConfigurableType.SalesQuotationTableUpdate, MSAxConfigurableType.SalesQuotationLineUpdate };

        /// <summary>
        /// Each operation gets a new CodeMemberMethod in the reused method variable and is passed
        /// to AddMethod with the client name; no namespace imports are added, as none of these
        /// snippets use LINQ or the non-generic Array.
        /// </summary>
        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {

            //CreateEntity
            CodeMemberMethod method = new CodeMemberMethod();
            method.Name = "CreateEntity";
            // The object return type keeps generated types out of the signature, matching the
            // other clients' CreateEntity shape.
            method.ReturnType = new CodeTypeReference(typeof(object));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // Creating quotations through this client throws on every call, before any cast or
            // service call happens.
            method.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The CreateEntity operation is not implemented for sales quotes.\");"));
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, SalesQuotationServiceName);

            //GetEntitiesByEntityKey
            method = new CodeMemberMethod();
            method.Name = "GetEntitiesByEntityKey";
            method.ReturnType = new CodeTypeReference(typeof(object));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "recordIds"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // Reading by entity key also throws for quotations, leaving GetEntity with a
            // QuotationId as the only read operation.
            method.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The GetEntitiesByEntityKey operation is not implemented for sales quotes.\");"));
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, SalesQuotationServiceName);

            //GetEntity
            method = new CodeMemberMethod();
            method.Name = "GetEntity";
            method.ReturnType = new CodeTypeReference(typeof(object));
            // For quotations searchParams[0] is the QuotationId; for example, an array of "Q-100"
            // and "x" searches for Q-100 and ignores "x".
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string[]), "searchParams"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // Matches QuotationId on SalesQuotationTable using only searchParams[0]; an empty
            // array throws.
            method.Statements.Add(new CodeSnippetExpression(@"CallContext context = new CallContext();
                                                context.Company = company;
                                                context.MessageId = messageId;
                                                var query = new QueryCriteria();
                                                CriteriaElement element = new CriteriaElement();
                                                element.DataSourceName =""SalesQuotationTable"";
                                                element.FieldName = ""QuotationId"";
                                                element.Operator = Operator.Equal;
                                                element.Value1 = searchParams[0];
                                                query.CriteriaElement = new[] { element };
                                                var result = find(context, query);
                                                return result;"));
            // Public replaces CodeDom's default private attributes so the method can be called on
            // the client.
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, SalesQuotationServiceName);


            //UpdateEntity
            method = new CodeMemberMethod();
            // With no ReturnType set, CodeDom emits a void method, so the service's update result
            // is not handed back.
            method.Name = "UpdateEntity";
            // FieldDirection.In is CodeDom's default and adds no modifier; the argument must be an
            // AxdSalesQuotation or the snippet's cast throws.
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "salesQuoteObject") { Direction = FieldDirection.In });
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // The key is read from the first SalesQuotationTable element, so that element must
            // exist and carry its QuotationId.
            method.Statements.Add(new CodeSnippetExpression(@"var salesQuote =  (AxdSalesQuotation)salesQuoteObject; 
                                      CallContext context = new CallContext();
                                      context.Company = company;
                                      context.MessageId = messageId;
                                      update(context, new []{ new EntityKey{KeyData = new KeyField[] { new KeyField{Field = ""QuotationId"", Value = salesQuote.SalesQuotationTable[0].QuotationId}}}}, salesQuote);"));
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, SalesQuotationServiceName);

            //EntityExists
            method = new CodeMemberMethod();
            method.Name = "EntityExists";
            method.ReturnType = new CodeTypeReference(typeof(bool));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "entityId"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // EntityExists throws for quotations too, so existence cannot be checked through this
            // client.
            method.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The EntityExists operation is not implemented for sales quotes.\");"));
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, SalesQuotationServiceName);

            //TestConnection
            method = new CodeMemberMethod();
            method.Name = "TestConnection";
            // Opening and closing the channel is the whole test; no CallContext or company is
            // used, and a failure surfaces as an exception from Open or Close.
            method.Statements.Add(new CodeSnippetExpression(@"Open();
                                       Close();"));
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, SalesQuotationServiceName);
        }

        /// <summary>
        /// The Update variants map to the same generated types as the plain ones, so one native
        /// shape serves both reading and updating. Unlisted types yield null.
        /// </summary>
        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            // Example: SalesQuotationLineUpdate falls through to the SalesQuotationLine case and
            // resolves AxdEntity_SalesQuotationLine; a name absent from the assembly makes GetType
            // return null.
            switch (type)
            {
                case MSAxConfigurableType.SalesQuotationTable:
                case MSAxConfigurableType.SalesQuotationTableUpdate:
                    return DynamicProxyAssembly.GetType("AxdEntity_SalesQuotationTable");
                case MSAxConfigurableType.SalesQuotationLine:
                case MSAxConfigurableType.SalesQuotationLineUpdate:
                    return DynamicProxyAssembly.GetType("AxdEntity_SalesQuotationLine");
            }
            return null;
        }

        /// <summary>
        /// Lines found under SalesQuotationLine are rewrapped as SalesQuotationLine entities, with
        /// an empty list when there are none. Only the first quotation in the response is returned,
        /// or null when there is none.
        /// </summary>
        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            // Only the SalesQuotationTable property of the response is read; when it is null or
            // empty the method returns null.
            IList<object> entities = responseObject.GetPropertyValue<IList<object>>("SalesQuotationTable");
            if (entities != null && entities.Count > 0)
            {
                // The returned header is tagged SalesQuotationTable, never the Update variant, yet
                // it can still be converted for an update because both variants resolve to one
                // generated class.
                MSAxEntity returnVal = new MSAxEntity(MSAxConfigurableType.SalesQuotationTable, entities[0]);
                // Lines come back from the SalesQuotationLine field as plain DynamicEntity values;
                // for example, a quotation with two lines yields two SalesQuotationLine entities
                // wrapping those lines' SourceObject values.
                List<DynamicEntity> lineEntities = returnVal.GetDynamicValueList("SalesQuotationLine");
                List<MSAxEntity> axLines = new List<MSAxEntity>();
                if (lineEntities != null && lineEntities.Any())
                {
                    foreach (var lineEntity in lineEntities)
                    {
                        axLines.Add(new MSAxEntity(MSAxConfigurableType.SalesQuotationLine, lineEntity.SourceObject));
                    }
                }
                returnVal.SetMSAxDynamicValueList("SalesQuotationLine", axLines);
                return returnVal;
            }
            return null;
        }

        /// <summary>
        /// Builds an AxdSalesQuotation holding exactly one SalesQuotationTable element, the form
        /// that the injected UpdateEntity indexes at position zero.
        /// </summary>
        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            // The document is created by reflection; if the compiled assembly lacks
            // AxdSalesQuotation, GetType returns null and CreateInstance throws.
            object returnVal = Activator.CreateInstance(dynamicProxyAssembly.GetType("AxdSalesQuotation"));

            // The target name is fixed, so an entity tagged SalesQuotationTableUpdate converts
            // into the same AxdEntity_SalesQuotationTable as a plain one.
            object entityObj = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "AxdEntity_SalesQuotationTable");

            // The element type is read from the generated SalesQuotationTable property, so
            // SetValue accepts the converted object in this one-slot array.
            Array arr = Array.CreateInstance(returnVal.GetType().GetProperty("SalesQuotationTable").PropertyType.GetElementType(), 1);

            arr.SetValue(entityObj, 0);

            returnVal.SetPropertyValue("SalesQuotationTable", arr);

            return returnVal;
        }

        /// <summary>
        /// Reading several quotations from a response throws; GetFirstEntityFromResponse is the
        /// conversion this client supports.
        /// </summary>
        public override IEnumerable<MSAxEntity> GetEntitiesFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Converting several quotations into one document throws; GetEntityAsNativeObject handles
        /// a single quotation.
        /// </summary>
        public override object GetEntitiesAsNativeObject(IEnumerable<MSAxEntity> entities, Assembly dynamicProxyAssembly)
        {
            throw new NotImplementedException();
        }
    }
}
