/*
 * Supplies the InventableTemplates handling for the product service client used by the dynamic
 * proxy. Before the proxy code is compiled, AddExtensionMethods attaches six public methods. Their
 * bodies are raw C# snippets that wrap the company and message id in a CallContext and call
 * create, find or findKeys. Afterwards, GetEntityType, GetFirstEntityFromResponse and
 * GetEntityAsNativeObject move data between MSAxEntity and the compiled types by looking those
 * types up by name in the proxy assembly. Those names must therefore match both the snippets and
 * the generated proxy.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Reflection;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;

namespace Renlerio.MSAx.Core.Sdk.Ax2012.ProxyDefinitions
{
    internal class ProductProxyDef : AxDynamicProxyDef
    {
        #region private fields
        /// <summary>
        /// Serves both as ClientTypeName and as the type name given to every AddMethod call below,
        /// so the generated methods and the client lookup share one name.
        /// </summary>
        private const string ServiceName = "EcoResProductServiceClient";
        #endregion
        #region public properties
        public override string ClientTypeName
        {
            get { return ServiceName; }
        }

        /// <summary>
        /// A new single-item list is built on each read; this definition answers only for
        /// InventableTemplates.
        /// </summary>
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes
        {
            get
            {
                return new List<MSAxConfigurableType>
                {
                    MSAxConfigurableType.InventableTemplates
                };
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Each generated method is a fresh CodeMemberMethod whose whole body is one
        /// CodeSnippetExpression. The snippet text is not parsed here, so the names it uses
        /// (CallContext, QueryCriteria, CriteriaElement, Operator, create, find, findKeys, Open,
        /// Close) are checked only when the proxy code is compiled.
        /// </summary>
        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            var extensionMethod = new CodeMemberMethod();

            // Add the CreateEntity method
            extensionMethod.Name = "CreateEntity";
            extensionMethod.ReturnType = new CodeTypeReference(typeof(object));
            // Typed as object, so the snippet must cast it to AxdEcoResProduct, which is the type
            // GetEntityAsNativeObject builds; any other value fails with InvalidCastException when
            // the generated method runs.
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject"));
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            extensionMethod.Statements.Add(
                new CodeSnippetExpression(
                    @"CallContext context = new CallContext();
                                                           context.Company = company;
                                                           context.MessageId = messageId;
                                                           var nativeObject = (AxdEcoResProduct)entityObject;
                                                           return create(context, nativeObject);")
            );
            extensionMethod.Attributes = MemberAttributes.Public;
            e.CodeCompileUnit.AddMethod(extensionMethod, ServiceName);

            // Add the GetEntitiesByEntityKey method
            extensionMethod = new CodeMemberMethod();
            extensionMethod.Name = "GetEntitiesByEntityKey";
            extensionMethod.ReturnType = new CodeTypeReference(typeof(object));
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "recordIds"));
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            extensionMethod.Statements.Add(
                new CodeSnippetExpression(
                    @"throw new NotImplementedException(""The GetEntitiesByEntityKey operation is not implemented for Product."");")
            );
            extensionMethod.Attributes = MemberAttributes.Public;
            e.CodeCompileUnit.AddMethod(extensionMethod, ServiceName);

            // Add the GetEntity method
            extensionMethod = new CodeMemberMethod();
            extensionMethod.Name = "GetEntity";
            extensionMethod.ReturnType = new CodeTypeReference(typeof(object));
            // Only searchParams[0] is read: extra elements are ignored, and an empty array makes
            // the generated method throw IndexOutOfRangeException.
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string[]), "searchParams"));
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // The query holds one criterion, an equality test on DisplayProductNumber of the
            // Product data source. For searchParams of {"P-100"}, find is asked for the product
            // numbered P-100, and its result is returned as is.
            extensionMethod.Statements.Add(
                new CodeSnippetExpression(
                    @"CallContext context = new CallContext();
                                                context.Company = company;
                                                context.MessageId = messageId;
                                                var query = new QueryCriteria();
                                                CriteriaElement element = new CriteriaElement();
                                                element.DataSourceName = ""Product"";
                                                element.FieldName = ""DisplayProductNumber"";
                                                element.Operator = Operator.Equal;
                                                element.Value1 = searchParams[0];
                                                query.CriteriaElement = new[] { element };
                                                var result = find(context, query);
                                                return result;")
            );
            extensionMethod.Attributes = MemberAttributes.Public;
            e.CodeCompileUnit.AddMethod(extensionMethod, ServiceName);

            // Add the UpdateEntity method
            extensionMethod = new CodeMemberMethod();
            extensionMethod.Name = "UpdateEntity";
            // No ReturnType is set, so the generated method returns void; FieldDirection.In is the
            // default direction and adds no modifier.
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject") { Direction = FieldDirection.In });
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            extensionMethod.Statements.Add(
                new CodeSnippetExpression(
                    @"throw new NotImplementedException(""The UpdateEntity operation is not implemented for Products."");")
            );
            extensionMethod.Attributes = MemberAttributes.Public;
            e.CodeCompileUnit.AddMethod(extensionMethod, ServiceName);

            // Add the EntityExists method
            extensionMethod = new CodeMemberMethod();
            extensionMethod.Name = "EntityExists";
            extensionMethod.ReturnType = new CodeTypeReference(typeof(bool));
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "objectId"));
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // Uses the same criterion as GetEntity but calls findKeys. It returns true only when
            // the key array is non-null and holds at least one element, so a null result gives
            // false instead of throwing.
            extensionMethod.Statements.Add(
                new CodeSnippetExpression(
                    @"CallContext context = new CallContext();
                                                context.Company = company;
                                                context.MessageId = messageId;
                                                var query = new QueryCriteria();
                                                CriteriaElement element = new CriteriaElement();
                                                element.DataSourceName = ""Product"";
                                                element.FieldName = ""DisplayProductNumber"";
                                                element.Operator = Operator.Equal;
                                                element.Value1 = objectId;
                                                query.CriteriaElement = new[] { element };
                                                var result = findKeys(context, query);
                                                return result != null && result.Length > 0;")
            );
            extensionMethod.Attributes = MemberAttributes.Public;
            e.CodeCompileUnit.AddMethod(extensionMethod, ServiceName);

            //Open and close the connection so that we can test it work. 
            extensionMethod = new CodeMemberMethod();
            // Void and parameterless; if Open throws, the exception reaches the caller and Close
            // is not reached.
            extensionMethod.Name = "TestConnection";
            extensionMethod.Statements.Add(
                new CodeSnippetExpression(
                    @"Open();
                                       Close();")
            );
            extensionMethod.Attributes = MemberAttributes.Public;
            e.CodeCompileUnit.AddMethod(extensionMethod, ServiceName);
        }
        /// <summary>
        /// The type argument is not used: the same name is always looked up, and Assembly.GetType
        /// returns null if the proxy assembly lacks it.
        /// </summary>
        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            return DynamicProxyAssembly.GetType("AxdEntity_Product_EcoResDistinctProduct");
        }

        /// <summary>
        /// A missing or empty Product list gives null; otherwise only the first element is kept, so
        /// a response with three products yields one InventableTemplates entity wrapping the first.
        /// </summary>
        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            IList<object> data = responseObject.GetPropertyValue<IList<object>>("Product");
            if (data != null && data.Count > 0)
            {
                var result = new MSAxEntity(MSAxConfigurableType.InventableTemplates, data[0]);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Builds the AxdEcoResProduct wrapper that the generated CreateEntity casts to: the entity
        /// becomes an AxdEntity_Product_EcoResDistinctProduct and is stored as the only element of
        /// the wrapper's Product array.
        /// </summary>
        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            // If the proxy assembly has no AxdEcoResProduct type, GetType returns null and
            // Activator.CreateInstance throws ArgumentNullException.
            object axAxdProduct = Activator.CreateInstance(dynamicProxyAssembly.GetType("AxdEcoResProduct"));

            object nativeEntity = entity.CreateObjectFromDynamicEntity(dynamicProxyAssembly, "AxdEntity_Product_EcoResDistinctProduct");
            // The element type is read from the Product property instead of using object, because
            // an object[] cannot be assigned to a property typed as an array of a narrower class.
            // If Product is not an array type, GetElementType returns null and
            // Array.CreateInstance throws.
            Array entityArray = Array.CreateInstance(axAxdProduct.GetType().GetProperty("Product").PropertyType.GetElementType(), 1);
            entityArray.SetValue(nativeEntity, 0);

            axAxdProduct.SetPropertyValue("Product", entityArray);

            return axAxdProduct;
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
