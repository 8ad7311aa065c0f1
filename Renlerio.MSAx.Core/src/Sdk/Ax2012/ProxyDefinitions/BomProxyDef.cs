/*
 * Generates the bill-of-materials operations on the dynamically built service client and converts
 * between that client's native AX documents and MSAxEntity wrappers. AddExtensionMethods injects
 * C# source snippets into the CodeDom unit before it is compiled. The other members use reflection
 * on the compiled proxy assembly and look up types and properties by string name. Entities are
 * read from, and written to, the BOMVersion array of an AxdExp_BillsOfMaterials document, so the
 * conversions depend on those names existing in the compiled proxy.
 */
namespace Renlerio.MSAx.Core.Sdk.Ax2012.ProxyDefinitions;

using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;

internal class BomProxyDef : AxDynamicProxyDef
{
    /// <summary>
    /// Holds the same literal as ServiceName, the name every generated method is passed to
    /// CodeUnitUtil.AddMethod under, so changing one string without the other separates them.
    /// </summary>
    public override string ClientTypeName => "Exp_BomBillsofMaterialsServiceClient";

    const string ServiceName = "Exp_BomBillsofMaterialsServiceClient";

    /// <summary>
    /// GetEntityType maps each of these three types to a proxy class, but response parsing below
    /// only ever produces BomVersion entities.
    /// </summary>
    public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes =>
        new List<MSAxConfigurableType>() { MSAxConfigurableType.BomVersion, MSAxConfigurableType.BomTable, MSAxConfigurableType.Bom };

    /// <summary>
    /// Each generated body is a raw snippet compiled later with the proxy, so identifiers inside it
    /// such as CallContext, create, read, find and Open are resolved only at that compile, not
    /// here.
    /// </summary>
    public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
    {
        // The generated GetEntitiesByEntityKey calls Cast and ToArray, which need System.Linq in
        // scope of the compiled unit.
        CodeUnitUtil.AddCodeNamespace(e.CodeCompileUnit, "System.Collections");
        CodeUnitUtil.AddCodeNamespace(e.CodeCompileUnit, "System.Linq");

        var method = new CodeMemberMethod();
        method.Name = "CreateEntity";
        method.ReturnType = new CodeTypeReference(typeof(object));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
        // Every generated call builds a fresh CallContext carrying company and messageId. The cast
        // requires entityObject to be an AxdExp_BillsOfMaterials, such as the value
        // GetEntityAsNativeObject returns, otherwise it throws InvalidCastException.
        method.Statements.Add(new CodeSnippetExpression($@"CallContext context = new CallContext();
                                                           context.Company = company;
                                                           context.MessageId = messageId;
                                                           var nativeObject = (AxdExp_BillsOfMaterials)entityObject;
                                                           return create(context, nativeObject);"));
        method.Attributes = MemberAttributes.Public;
        CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);

        method = new CodeMemberMethod();
        method.Name = "GetEntitiesByEntityKey";
        method.ReturnType = new CodeTypeReference(typeof(object));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "recordIds"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
        // recordIds must be an array, because "as Array" yields null for anything else and the
        // next line then throws. Each element is cast to EntityKey, so an object[] holding two
        // EntityKey values becomes an EntityKey[2] for read.
        method.Statements.Add(new CodeSnippetExpression($@"CallContext context = new CallContext();
                                                           context.Company = company;
                                                           context.MessageId = messageId;
                                                           Array array = recordIds as Array;
                                                           return read(context, array.Cast<EntityKey>().ToArray());"));
        method.Attributes = MemberAttributes.Public;
        CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);

        method = new CodeMemberMethod();
        method.Name = "GetEntity";
        method.ReturnType = new CodeTypeReference(typeof(object));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string[]), "searchParams"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
        // Builds a single-criterion query, BOMVersion.BOMId equal to searchParams[0]. Later
        // elements are ignored, and an empty array throws IndexOutOfRangeException. In this
        // interpolated verbatim string, "" emits a quote and {{ }} emits literal braces, so the
        // generated code reads new[] { element }.
        method.Statements.Add(new CodeSnippetExpression($@"CallContext context = new CallContext();
                                                context.Company = company;
                                                context.MessageId = messageId;
                                                var query = new QueryCriteria();
                                                CriteriaElement element = new CriteriaElement();
                                                element.DataSourceName =""BOMVersion"";
                                                element.FieldName = ""BOMId"";
                                                element.Operator = Operator.Equal;
                                                element.Value1 = searchParams[0];
                                                query.CriteriaElement = new[] {{ element }};
                                                var result = find(context, query);
                                                return result;"));
        method.Attributes = MemberAttributes.Public;
        CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);

        method = new CodeMemberMethod();
        method.Name = "UpdateEntity";
        // No ReturnType is set, so CodeDom emits UpdateEntity as void, and its body only throws
        // NotImplementedException.
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject") { Direction = FieldDirection.In });
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));

        method.Statements.Add(new CodeSnippetExpression($@"throw new NotImplementedException(""The UpdateEntity operation is not implemented for Boms."");"));
        method.Attributes = MemberAttributes.Public;
        CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);

        method = new CodeMemberMethod();
        method.Name = "EntityExists";
        method.ReturnType = new CodeTypeReference(typeof(bool));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "objectId"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
        // Like UpdateEntity, the generated EntityExists throws on every call instead of contacting
        // the service.
        method.Statements.Add(new CodeSnippetExpression($@"throw new NotImplementedException(""The EntityExists operation is not implemented for Boms."");"));
        method.Attributes = MemberAttributes.Public;
        CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);

        method = new CodeMemberMethod();
        method.Name = "TestConnection";
        // Opens and immediately closes the client, so a failure to reach the endpoint surfaces as
        // an exception from Open.
        method.Statements.Add(new CodeSnippetExpression($@"Open();
                                       Close();"));
        method.Attributes = MemberAttributes.Public;
        CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);
    }
    /// <summary>
    /// Resolves each BOM type to its entity class by name in the compiled proxy. Any other
    /// configurable type gives null, and so does a name the assembly does not contain, since
    /// Assembly.GetType(string) returns null rather than throwing.
    /// </summary>
    public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
    {
        switch (type)
        {
            case MSAxConfigurableType.BomVersion:
                return DynamicProxyAssembly.GetType("AxdEntity_BOMVersion");
            case MSAxConfigurableType.BomTable:
                return DynamicProxyAssembly.GetType("AxdEntity_BOMTable");
            case MSAxConfigurableType.Bom:
                return DynamicProxyAssembly.GetType("AxdEntity_BOM");
            default:
                return null;
        }
    }
    /// <summary>
    /// Wraps only the first item of the response's BOMVersion list as a BomVersion entity; a
    /// missing or empty list gives null.
    /// </summary>
    public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
    {
        var entities = responseObject.GetPropertyValue<IList<object>>("BOMVersion");
        if (entities != null && entities.Count > 0)
        {
            var msaxEntity = new MSAxEntity(MSAxConfigurableType.BomVersion, entities[0]);
            return msaxEntity;
        }
        return null;
    }
    /// <summary>
    /// Returns null, not an empty sequence, when the BOMVersion list is missing or empty, so
    /// callers must check for null before iterating.
    /// </summary>
    public override IEnumerable<MSAxEntity> GetEntitiesFromResponse(object responseObject, Assembly dynamicProxyAssembly)
    {
        var entities = responseObject.GetPropertyValue<IList<object>>("BOMVersion");
        if (entities != null && entities.Count > 0)
        {
            var msaxEntities = new List<MSAxEntity>();
            foreach (var entity in entities)
            {
                msaxEntities.Add(new MSAxEntity(MSAxConfigurableType.BomVersion, entity));
            }

            return msaxEntities;
        }

        return null;
    }
    public override object GetEntitiesAsNativeObject(IEnumerable<MSAxEntity> entities, Assembly dynamicProxyAssembly)
    {
        // Materialised once because both Count and indexed access are used below.
        var entityList = entities.ToList();
        var nativeObject = Activator.CreateInstance(dynamicProxyAssembly.GetType("AxdExp_BillsOfMaterials"));
        // The element type is taken from the BOMVersion property's declared array type, so the
        // array can be assigned back to that property. For three entities it is a typed array of
        // length 3.
        var nativeAxdArray = Array.CreateInstance(nativeObject.GetType().GetProperty("BOMVersion").PropertyType.GetElementType(), entityList.Count);
        for (int i = 0; i < entityList.Count; i++)
        {
            var item = entityList[i];
            // Every entity is converted as AxdEntity_BOMVersion, whatever its
            // MSAxConfigurableType.
            var nativeItemObject = DynamicEntityUtil.CreateObjectFromDynamicEntity(item, dynamicProxyAssembly, "AxdEntity_BOMVersion");
            nativeAxdArray.SetValue(nativeItemObject, i);
        }
        nativeObject.SetPropertyValue("BOMVersion", nativeAxdArray);
        return nativeObject;
    }
    public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
    {
        // A one-item list produces a document whose BOMVersion array holds exactly one element.
        return GetEntitiesAsNativeObject(new List<MSAxEntity>() { entity }, dynamicProxyAssembly);
    }
}
