/*
 * Describes the AX bills-of-materials service to the dynamic proxy: the generated client class
 * name, the .svc endpoint, and the BOM entity types it serves. Before the generated client source
 * is compiled, AddExtensionMethods injects CodeDom methods into that client class. Their names and
 * signatures match the calls Ax2009DynamicProxy makes through IAx2009ExtensionProxy, and inside
 * they call the service's own create, read and find operations. The remaining members convert data
 * in both directions. Outgoing entities become AxdEntity_BOMVersion items inside an
 * AxdBillsOfMaterials document, and responses are read from that document's BOMVersion list and
 * tagged as BOM_VERSION entities.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Renlerio.MSAx.Core;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities;
using Renlerio.MPC.Utilities.DynamicServiceProxy;

namespace Renlerio.MSAx.Core.Sdk.Ax2009.ProxyDefinitions
{
    class BomProxyDef : AxDynamicProxyDef
    {
        /// <summary>
        /// Must match the name of the client class in the generated source, because every injected
        /// method is attached to the class with this name.
        /// </summary>
        private const string clientTypeName = "BillsofMaterialsServiceClient";

        public const string ServiceEndpointName = "BillsOfMaterialsService.svc";

        public override string ClientTypeName
        {
            get { return clientTypeName; }
        }
        public override string ServiceName
        {
            get { return ServiceEndpointName; }
        }
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes
        {
            // A new list is built on every read. Any of these three types resolves to this
            // definition.
            get
            {
                return new List<MSAxConfigurableType>()
                {
                    MSAxConfigurableType.BOM_VERSION,
                    MSAxConfigurableType.BOM_TABLE,
                    MSAxConfigurableType.BOM
                };
            }
        }

        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            CodeUnitUtil.AddCodeNamespace(e.CodeCompileUnit, "System.Collections");
            // System.Linq is needed for the Cast and ToArray calls in the injected
            // GetEntitiesByEntityKey body.
            CodeUnitUtil.AddCodeNamespace(e.CodeCompileUnit, "System.Linq");

            CodeMemberMethod method;

            method = new CodeMemberMethod();
            method.Name = "CreateEntity";
            method.ReturnType = new CodeTypeReference(typeof(object));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // Snippet text is emitted as-is, and the CodeDom expression statement adds the final
            // semicolon, so the last statement ends without one. Everything before it carries its
            // own semicolon and line break. The padding spaces only affect the layout of the
            // generated source. The company and messageId parameters go unused in the body.
            method.Statements.Add(new CodeSnippetExpression("var nativeObject = (AxdBillsOfMaterials)entityObject;\r\n" +
                                                            "                                                           return create(nativeObject);"));
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, clientTypeName);

            method = new CodeMemberMethod();
            method.Name = "GetEntitiesByEntityKey";
            method.ReturnType = new CodeTypeReference(typeof(object));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "recordIds"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // If recordIds is not an Array, the as cast yields null and the next call throws. An
            // element that is not an EntityKey makes Cast throw when ToArray enumerates it.
            method.Statements.Add(new CodeSnippetExpression("Array array = recordIds as Array;\r\n" +
                                                            "                                                           return read(array.Cast<EntityKey>().ToArray());"));
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, clientTypeName);

            method = new CodeMemberMethod();
            method.Name = "GetEntity";
            method.ReturnType = new CodeTypeReference(typeof(object));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string[]), "searchParams"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // Builds a one-element criteria list that matches BOMVersion.BOMId against
            // searchParams[0] with Equal, and returns whatever find returns. Any further search
            // parameters are ignored.
            method.Statements.Add(new CodeSnippetExpression("var query = new QueryCriteria();\r\n" +
                                                            "                                                         CriteriaElement element = new CriteriaElement();\r\n" +
                                                            "                                                         element.DataSourceName =\"BOMVersion\";\r\n" +
                                                            "                                                         element.FieldName = \"BOMId\";\r\n" +
                                                            "                                                         element.Operator = Operator.Equal;\r\n" +
                                                            "                                                         element.Value1 = searchParams[0];\r\n" +
                                                            "                                                         query.CriteriaElement = new[] { element };\r\n" +
                                                            "                                                         var result = find(query);\r\n" +
                                                            "                                                         return result;"));
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, clientTypeName);

            method = new CodeMemberMethod();
            method.Name = "UpdateEntity";
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject") { Direction = FieldDirection.In });
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // The injected UpdateEntity and EntityExists bodies throw NotImplementedException, so
            // both operations fail for BOM types whenever Ax2009DynamicProxy calls them.
            method.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The UpdateEntity operation is not implemented for InventDimCombination.\");"));
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, clientTypeName);

            method = new CodeMemberMethod();
            method.Name = "EntityExists";
            method.ReturnType = new CodeTypeReference(typeof(bool));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "entityId"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
            method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
            method.Statements.Add(new CodeSnippetExpression("throw new NotImplementedException(\"The EntityExists operation is not implemented for InventDimCombination.\");"));
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, clientTypeName);

            method = new CodeMemberMethod();
            method.Name = "TestConnection";
            // Opening and then closing the client checks that the channel to the service can be
            // established, without invoking any service operation.
            method.Statements.Add(new CodeSnippetExpression("Open();\r\n" +
                                                    "                                       Close();"));
            method.Attributes = MemberAttributes.Public;
            CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, clientTypeName);
        }

        public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
        {
            // Looks up the generated classes by unqualified name, so they must sit in the global
            // namespace of the proxy assembly. Assembly.GetType returns null when a name is not
            // found.
            switch (type)
            {
                case MSAxConfigurableType.BOM_VERSION:
                    return DynamicProxyAssembly.GetType("AxdEntity_BOMVersion");
                case MSAxConfigurableType.BOM_TABLE:
                    return DynamicProxyAssembly.GetType("AxdEntity_BOMTable");
                case MSAxConfigurableType.BOM:
                    return DynamicProxyAssembly.GetType("AxdEntity_BOM");
                default:
                    // Types outside the three BOM types get null rather than an exception.
                    return null;
            }
        }

        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            // The response must be the AxdBillsOfMaterials shape with a BOMVersion list. If that
            // list is missing or empty, the method returns null.
            IList<object> lst = responseObject.GetPropertyValue<IList<object>>("BOMVersion");

            if (lst != null && lst.Count > 0)
            {
                // Only the first version is returned, and it is always tagged BOM_VERSION whatever
                // type was requested.
                MSAxEntity e = new MSAxEntity(MSAxConfigurableType.BOM_VERSION, lst[0]);
                return e;
            }

            return null;
        }

        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            // A single entity goes through the batch path, so updates and creates always send a
            // full document holding a one-element BOMVersion array.
            return GetEntitiesAsNativeObject(new List<MSAxEntity>() { entity }, dynamicProxyAssembly);
        }
        public override IEnumerable<MSAxEntity> GetEntitiesFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            IList<object> lst = responseObject.GetPropertyValue<IList<object>>("BOMVersion");

            if (lst != null && lst.Count > 0)
            {
                List<MSAxEntity> entities = new List<MSAxEntity>();

                foreach (object o in lst)
                {

                    entities.Add(new MSAxEntity(MSAxConfigurableType.BOM_VERSION, o));
                }

                return entities;
            }

            // An empty or missing list gives null rather than an empty sequence, so callers must
            // check for null.
            return null;
        }
        public override object GetEntitiesAsNativeObject(IEnumerable<MSAxEntity> entities, Assembly dynamicProxyAssembly)
        {
            List<MSAxEntity> list = entities.ToList();

            // The document type is created by reflection from the proxy assembly, so this
            // definition depends on that assembly defining AxdBillsOfMaterials.
            object AxLines = Activator.CreateInstance(dynamicProxyAssembly.GetType("AxdBillsOfMaterials"));

            // The array's element type is taken from the document's BOMVersion property and its
            // length is the entity count, so three entities give a three-slot array and no
            // entities give an empty one.
            Array a = Array.CreateInstance(AxLines.GetType().GetProperty("BOMVersion").PropertyType.GetElementType(), list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                MSAxEntity entity = list[i];
                // Each entity is converted into an AxdEntity_BOMVersion whatever its ObjectType,
                // then stored at the same index it had in the input.
                object AxLine = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "AxdEntity_BOMVersion");
                a.SetValue(AxLine, i);
            }

            AxLines.SetPropertyValue("BOMVersion", a);

            return AxLines;
        }
    }
}
