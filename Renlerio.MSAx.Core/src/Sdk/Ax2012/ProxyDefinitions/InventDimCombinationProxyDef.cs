/*
 * Injects the operations of the generated InventDimCombination service client into the CodeDom
 * unit before compilation, and converts between MSAxEntity wrappers and the compiled proxy's
 * native document types by reflection. In the generated client, only CreateEntity and
 * TestConnection do real work. The read, update and existence methods are emitted with bodies that
 * throw NotImplementedException. Entities cross the boundary through the InventDimCombination
 * array property of an AxdInventDimCombination document, and each wrapper built here is tagged
 * MSAxConfigurableType.Path.
 */
namespace Renlerio.MSAx.Core.Sdk.Ax2012.ProxyDefinitions;

using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.CodeDom;

internal class InventDimCombinationProxyDef : AxDynamicProxyDef
{
    /// <summary>
    /// Returns the ServiceName constant, so the client type named here and the name passed to
    /// CodeUnitUtil.AddMethod for every generated method are one string.
    /// </summary>
    public override string ClientTypeName => ServiceName;

    const string ServiceName = "InventDimCombinationServiceClient";

    /// <summary>
    /// Path is the only listed type, and GetEntityType below ignores its argument anyway.
    /// </summary>
    public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes =>
       new List<MSAxConfigurableType>() { MSAxConfigurableType.Path };

    /// <summary>
    /// Unlike the BOM definition, no namespaces are added, since none of the emitted snippets use
    /// Array or LINQ.
    /// </summary>
    public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
    {
        var method = new CodeMemberMethod();
        method.Name = "CreateEntity";
        method.ReturnType = new CodeTypeReference(typeof(object));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
        // Each call builds a new CallContext from company and messageId. entityObject must be an
        // AxdInventDimCombination, such as the value GetEntityAsNativeObject returns, or the cast
        // throws InvalidCastException.
        method.Statements.Add(new CodeSnippetExpression($@"CallContext context = new CallContext();
                                                           context.Company = company;
                                                           context.MessageId = messageId;
                                                           var nativeObject = (AxdInventDimCombination)entityObject;
                                                           return create(context, nativeObject);"));
        method.Attributes = MemberAttributes.Public;
        CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);

        method = new CodeMemberMethod();
        method.Name = "GetEntitiesByEntityKey";
        method.ReturnType = new CodeTypeReference(typeof(object));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "recordIds"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
        // The read methods keep the same signatures as the BOM definition's but throw on every
        // call, so records cannot be read back through this client.
        method.Statements.Add(new CodeSnippetExpression($@"throw new NotImplementedException(""The GetEntitiesByEntityKey operation is not implemented for InventDimCombination."");"));
        method.Attributes = MemberAttributes.Public;
        CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);

        method = new CodeMemberMethod();
        method.Name = "GetEntity";
        method.ReturnType = new CodeTypeReference(typeof(object));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string[]), "searchParams"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
        method.Statements.Add(new CodeSnippetExpression($@"throw new NotImplementedException(""The GetEntity operation is not implemented for InventDimCombination."");"));
        method.Attributes = MemberAttributes.Public;
        CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);

        method = new CodeMemberMethod();
        method.Name = "UpdateEntity";
        // No ReturnType is set, so the generated UpdateEntity is void; it only throws.
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject") { Direction = FieldDirection.In });
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));

        method.Statements.Add(new CodeSnippetExpression($@"throw new NotImplementedException(""The UpdateEntity operation is not implemented for InventDimCombination."");"));
        method.Attributes = MemberAttributes.Public;
        CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);

        method = new CodeMemberMethod();
        method.Name = "EntityExists";
        method.ReturnType = new CodeTypeReference(typeof(bool));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "objectId"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
        // The thrown message directs callers to ItemValidationService for existence checks.
        method.Statements.Add(new CodeSnippetExpression($@"throw new NotImplementedException(""The EntityExists operation is not implemented for InventDimCombination. Use ItemValidationService instead."");"));
        method.Attributes = MemberAttributes.Public;
        CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);

        method = new CodeMemberMethod();
        method.Name = "TestConnection";
        // Opening and closing the client is the whole check, so an unreachable endpoint shows up
        // as an exception from Open.
        method.Statements.Add(new CodeSnippetExpression($@"Open();
                                       Close();"));
        method.Attributes = MemberAttributes.Public;
        CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);
    }
    /// <summary>
    /// Returns the AxdEntity_InventDimCombination type for any requested configurable type, or null
    /// if the compiled assembly has no type of that name.
    /// </summary>
    public override Type GetEntityType(MSAxConfigurableType type, Assembly DynamicProxyAssembly)
    {
        return DynamicProxyAssembly.GetType("AxdEntity_InventDimCombination");
    }
    /// <summary>
    /// Wraps only the first item of the InventDimCombination list; a missing or empty list gives
    /// null.
    /// </summary>
    public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
    {
        var entities = responseObject.GetPropertyValue<IList<object>>("InventDimCombination");
        if (entities != null && entities.Count > 0)
        {
            var msaxEntity = new MSAxEntity(MSAxConfigurableType.Path, entities[0]);
            return msaxEntity;
        }
        return null;
    }
    /// <summary>
    /// Builds an AxdInventDimCombination whose InventDimCombination array holds exactly the one
    /// converted entity.
    /// </summary>
    public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
    {
        var nativeObject = Activator.CreateInstance(dynamicProxyAssembly.GetType("AxdInventDimCombination"));
        var nativeAxdValue = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "AxdEntity_InventDimCombination");
        // The element type comes from the property's declared array type so the assignment below
        // matches it. The length is fixed at 1, and the converted value goes in slot 0.
        var nativeAxdArray = Array.CreateInstance(nativeObject.GetType().GetProperty("InventDimCombination").PropertyType.GetElementType(), 1);
        nativeAxdArray.SetValue(nativeAxdValue, 0);                        
        nativeObject.SetPropertyValue("InventDimCombination", nativeAxdArray);
        return nativeObject;
    }
}
