/*
 * Supplies the ReleasedProducts handling for the item service client. Before the proxy is
 * compiled, AddExtensionMethods attaches six public methods. Each is a raw C# snippet that puts
 * the company and message id in a CallContext and calls create, find or findKeys against
 * InventTable keyed by ItemId. After compilation, the overrides look up AxdItem and
 * AxdEntity_InventTable by name in the proxy assembly to build requests and unwrap responses.
 * ReleasedProductMasterProxyDef keeps the client name, entity type and native-object mapping, but
 * adds no generated methods and tags responses as masters.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Reflection;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;

namespace Renlerio.MSAx.Core.Sdk.Ax2012.ProxyDefinitions
{
    internal class ReleasedProductProxyDef : AxDynamicProxyDef
    {
        #region private fields
        /// <summary>
        /// Returned as ClientTypeName and passed as the type name to every AddMethod call below, so
        /// both refer to one client type.
        /// </summary>
        private const string ServiceName = "ItemServiceClient";

        #endregion
        #region public properties
        public override string ClientTypeName
        {
            get { return ServiceName; }
        }

        /// <summary>
        /// A fresh single-item list is built per read; subclasses replace it, as
        /// ReleasedProductMasterProxyDef does.
        /// </summary>
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes
        {
            get {
                return new List<MSAxConfigurableType> { MSAxConfigurableType.ReleasedProducts };
            }
        }

        #endregion

        #region public methods
        /// <summary>
        /// Methods are built one after another as new CodeMemberMethod objects. The snippet bodies
        /// are plain text, so errors in them or missing proxy types (AxdItem, CallContext,
        /// QueryCriteria, CriteriaElement, Operator) show up only when the proxy code is compiled.
        /// </summary>
        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            var extensionMethod = new CodeMemberMethod();

            // Add the CreateEntity method
            extensionMethod.Name = "CreateEntity";
            extensionMethod.ReturnType = new CodeTypeReference(typeof(object));
            // Received as object and cast to AxdItem inside the snippet. GetEntityAsNativeObject
            // produces that type, and any other value throws InvalidCastException at run time.
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject"));
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // A new CallContext is made on each call, so the company and message id apply to that
            // call alone.
            extensionMethod.Statements.Add(
                new CodeSnippetExpression(
                    @"CallContext context = new CallContext();
                                                           context.Company = company;
                                                           context.MessageId = messageId;
                                                           var nativeObject = (AxdItem)entityObject;
                                                           return create(context, nativeObject);")
            );
            extensionMethod.Attributes = MemberAttributes.Public;
            e.CodeCompileUnit.AddMethod(extensionMethod, ServiceName);

            extensionMethod = new CodeMemberMethod();
            extensionMethod.Name = "GetEntitiesByEntityKey";
            extensionMethod.ReturnType = new CodeTypeReference(typeof(object));
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "recordIds"));
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            extensionMethod.Statements.Add(
                new CodeSnippetExpression(
                    @"throw new NotImplementedException(""The GetEntitiesByEntityKey operation is not implemented for Released Product Proxy."");")
            );
            extensionMethod.Attributes = MemberAttributes.Public;
            e.CodeCompileUnit.AddMethod(extensionMethod, ServiceName);

            // Add the GetEntity method
            extensionMethod = new CodeMemberMethod();
            extensionMethod.Name = "GetEntity";
            extensionMethod.ReturnType = new CodeTypeReference(typeof(object));
            // Only searchParams[0] is used as the item id. An empty array throws
            // IndexOutOfRangeException inside the generated method, and a null array throws
            // NullReferenceException.
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string[]), "searchParams"));
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // One equality criterion on InventTable.ItemId. For searchParams {"A1000"}, find is
            // asked for the item whose ItemId is A1000, and find's result is returned unchanged.
            extensionMethod.Statements.Add(
                new CodeSnippetExpression(
                    @"CallContext context = new CallContext();
                                                context.Company = company;
                                                context.MessageId = messageId;
                                                var query = new QueryCriteria();
                                                CriteriaElement element = new CriteriaElement();
                                                element.DataSourceName = ""InventTable"";
                                                element.FieldName = ""ItemId"";
                                                element.Operator = Operator.Equal;
                                                element.Value1 = searchParams[0];
                                                query.CriteriaElement = new[] { element };
                                                var result = find(context, query);
                                                return result;"
                    )
                );
            extensionMethod.Attributes = MemberAttributes.Public;
            e.CodeCompileUnit.AddMethod(extensionMethod, ServiceName);

            // Add the UpdateEntity method
            extensionMethod = new CodeMemberMethod();
            extensionMethod.Name = "UpdateEntity";
            // Without a ReturnType the generated method returns void; the In direction equals the
            // default and emits no modifier.
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject") { Direction = FieldDirection.In });
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            extensionMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            extensionMethod.Statements.Add(
                new CodeSnippetExpression(
                    @"throw new NotImplementedException(""The UpdateEntity operation is not implemented for ReleasedProducts."");")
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
            // Same criterion as GetEntity, sent to findKeys. For objectId "A1000" the method
            // returns true if findKeys yields one or more keys, and false for an empty or null
            // array.
            extensionMethod.Statements.Add(
                new CodeSnippetExpression(
                    @"CallContext context = new CallContext();
                                                context.Company = company;
                                                context.MessageId = messageId;
                                                var query = new QueryCriteria();
                                                CriteriaElement element = new CriteriaElement();
                                                element.DataSourceName = ""InventTable"";
                                                element.FieldName = ""ItemId"";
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
            // No parameters and void; a failing Open throws to the caller before Close runs.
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
        /// Ignores the type argument; returns null if the proxy assembly has no
        /// AxdEntity_InventTable type.
        /// </summary>
        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            return DynamicProxyAssembly.GetType("AxdEntity_InventTable");
        }

        /// <summary>
        /// Only the first InventTable element is wrapped, as a ReleasedProducts entity. A missing
        /// or empty list returns null, so a response with two items still yields one entity.
        /// </summary>
        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            IList<object> data = responseObject.GetPropertyValue<IList<object>>("InventTable");
            if (data != null && data.Count > 0)
            {
                var result = new MSAxEntity(MSAxConfigurableType.ReleasedProducts, data[0]);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Produces the AxdItem that the generated CreateEntity casts to, with the converted entity
        /// as the one element of its InventTable array.
        /// </summary>
        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            object axAxdItem = Activator.CreateInstance(dynamicProxyAssembly.GetType("AxdItem"));

            object nativeEntity = entity.CreateObjectFromDynamicEntity(dynamicProxyAssembly, "AxdEntity_InventTable");
            // The array's element type comes from the InventTable property itself, because an
            // object[] is not assignable to an array property of a narrower element type. This
            // line throws if GetProperty returns null or the property type is not an array.
            Array entityArray = Array.CreateInstance(axAxdItem.GetType().GetProperty("InventTable").PropertyType.GetElementType(), 1);
            entityArray.SetValue(nativeEntity, 0);

            axAxdItem.SetPropertyValue("InventTable", entityArray);

            return axAxdItem;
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
