/*
 * Adds generic entity methods to the generated lean entry group service client, and converts
 * between the generic entity wrapper and the service's native document. AddExtensionMethods
 * injects C# source snippets into the class named by ServiceName before that client is compiled.
 * The snippets refer to generated types such as AxdExp_LeanEntryGroup, CallContext and
 * QueryCriteria, so they only compile together with the proxy. GetEntityAsNativeObject builds the
 * document that the injected CreateEntity and UpdateEntity cast to. GetFirstEntityFromResponse
 * unwraps any response that carries an EntryGroup list, such as the result of the injected
 * GetEntity.
 */
namespace Renlerio.MSAx.Core.Sdk.Ax2012.ProxyDefinitions;

using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.CodeDom;
using System.Linq;

/// <summary>
/// Client for the lean schedule entry group service, supporting create, find by group and
/// allocation, update by RecId, and the connection test.
/// </summary>
internal class LeanScheduleItemEntryGroupProxyDef : AxDynamicProxyDef
{
    /// <summary>
    /// Must match the generated client class name exactly, because the added methods are attached
    /// to the type with this name.
    /// </summary>
    public override string ClientTypeName => ServiceName;

    /// <summary>
    /// Serves both as ClientTypeName and as the target class of every AddMethod call, so the two
    /// cannot drift apart.
    /// </summary>
    const string ServiceName = "Exp_LeanEntryGroupServiceClient";

    /// <summary>
    /// Only one configurable type is offered here, and GetFirstEntityFromResponse tags every entity
    /// it returns with that same type.
    /// </summary>
    public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes =>
       new List<MSAxConfigurableType>() {  MSAxConfigurableType.LeanScheduleItemEntryGroup };

    /// <summary>
    /// Each method body is a single interpolated verbatim string that is copied into the generated
    /// code. Braces meant for the generated code must therefore be doubled, as in {{ }}, and quotes
    /// written as "". A mistake inside a snippet only shows up when the proxy is compiled, not when
    /// this code runs.
    /// </summary>
    public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
    {
        // CreateEntity expects the AxdExp_LeanEntryGroup document from GetEntityAsNativeObject,
        // and any other object makes the cast throw. Company and messageId travel to the service
        // in the CallContext, and the create result is returned unchanged.
        var method = new CodeMemberMethod();
        method.Name = "CreateEntity";
        method.ReturnType = new CodeTypeReference(typeof(object));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
        method.Statements.Add(new CodeSnippetExpression($@"var entryGroup =  (AxdExp_LeanEntryGroup)entityObject;
                                                           CallContext context = new CallContext();
                                                           context.Company = company;
                                                           context.MessageId = messageId;
                                                           return create(context, entryGroup);"));
        method.Attributes = MemberAttributes.Public;
        CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);

        // The generated GetEntitiesByEntityKey always throws NotImplementedException, so this
        // service cannot be searched by key.
        method = new CodeMemberMethod();
        method.Name = "GetEntitiesByEntityKey";
        method.ReturnType = new CodeTypeReference(typeof(object));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "recordIds"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
        method.Statements.Add(new CodeSnippetExpression($@"throw new NotImplementedException(""The GetEntitiesByEntityKey operation is not implemented for LeanScheduleItemEntryGroup."");"));
        method.Attributes = MemberAttributes.Public;
        CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);

        // In GetEntity, when no work cell is given and find returns more than one group, the
        // result is cut down to the first group whose first GroupItem has a null work cell, or to
        // an empty array if there is none. For example, groups with work cells "W1" and null leave
        // only the null one. A single result is returned as is, even if its work cell is set.
        // Every group checked must have at least one GroupItem.
        method = new CodeMemberMethod();
        method.Name = "GetEntity";
        method.ReturnType = new CodeTypeReference(typeof(object));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string[]), "searchParams"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
        // searchParams must hold at least three items: group name, work cell id (may be null or
        // empty) and allocation id. With ["G1", "", "A7"] the query filters on allocation and
        // group name only.
        method.Statements.Add(new CodeSnippetExpression($@"CallContext context = new CallContext();
                                                context.Company = company;
                                                context.MessageId = messageId;
                                                var query = new QueryCriteria();
                                                CriteriaElement elementGroupName = new CriteriaElement();
                                                elementGroupName.DataSourceName = ""GroupItem"";
                                                elementGroupName.Operator = Operator.Equal;
                                                elementGroupName.FieldName = ""ScheduleGroup.Name"";
                                                elementGroupName.Value1 = searchParams[0];

                                                CriteriaElement elementWorkCell = null;
                                                if (!string.IsNullOrEmpty(searchParams[1])){{
                                                   elementWorkCell = new CriteriaElement();
                                                   elementWorkCell.DataSourceName = ""GroupItem"";
                                                   elementWorkCell.Operator = Operator.Equal;
                                                   elementWorkCell.FieldName = ""ScheduleGroup.WorkCell_WrkCtrId"";
                                                   elementWorkCell.Value1 = searchParams[1];
                                                }}

                                                CriteriaElement elementAllocationId = new CriteriaElement();
                                                elementAllocationId.DataSourceName = ""ItemAllocation"";
                                                elementAllocationId.Operator = Operator.Equal;
                                                elementAllocationId.FieldName = ""AllocateId"";
                                                elementAllocationId.Value1 = searchParams[2];

                                                if (elementWorkCell != null){{
                                                   query.CriteriaElement = new CriteriaElement[] {{ elementAllocationId, elementGroupName, elementWorkCell }};
                                                }}
                                                else{{
                                                   query.CriteriaElement = new CriteriaElement[] {{ elementAllocationId, elementGroupName }};
                                                }}

                                                var result = find(context, query);

                                                // because search will not let us find null values on workcenter we need manually filter it here
                                                if (elementWorkCell == null && result.EntryGroup != null && result.EntryGroup.Count() > 1){{
                                                   var nullWorkCenter = result.EntryGroup.FirstOrDefault(r => r.GroupItem[0].ScheduleGroup.WorkCell_WrkCtrId == null);
                                                   result.EntryGroup = nullWorkCenter == null ? new AxdEntity_EntryGroup[0] : new AxdEntity_EntryGroup[] {{ nullWorkCenter }};
                                                }}

                                                return result;"));
        method.Attributes = MemberAttributes.Public;
        CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);

        // ReturnType is never set, so UpdateEntity is generated as a void method and the result of
        // the service update is discarded.
        method = new CodeMemberMethod();
        method.Name = "UpdateEntity";
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "entityObject") { Direction = FieldDirection.In });
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));

        // Update is keyed by the RecId of the first entry group, so the document must carry at
        // least one EntryGroup whose RecId is already set; any other entries go in the same call
        // without their own keys.
        method.Statements.Add(new CodeSnippetExpression($@"var entryGroup =  (AxdExp_LeanEntryGroup)entityObject; 
                                      CallContext context = new CallContext();
                                      context.Company = company;
                                      context.MessageId = messageId;
                                      EntityKey groupEntryKey = new EntityKey();
                                      groupEntryKey.KeyData = new KeyField[] {{ new KeyField {{ Field = ""RecId"", Value = entryGroup.EntryGroup[0].RecId.ToString() }} }};
                                      update(context, new [] {{ groupEntryKey }}, entryGroup);"));

        method.Attributes = MemberAttributes.Public;
        CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);

        // The generated EntityExists always throws NotImplementedException, so existence cannot be
        // checked through this client.
        method = new CodeMemberMethod();
        method.Name = "EntityExists";
        method.ReturnType = new CodeTypeReference(typeof(bool));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "entityId"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "company"));
        method.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "messageId"));
        method.Statements.Add(new CodeSnippetExpression($@"throw new NotImplementedException(""The EntityExists operation is not implemented for LeanScheduleItemEntryGroup."");"));
        method.Attributes = MemberAttributes.Public;
        CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);

        method = new CodeMemberMethod();
        method.Name = "TestConnection";
        // Opening and closing the channel is enough to prove the endpoint is reachable.
        method.Statements.Add(new CodeSnippetExpression($@"Open();
                                       Close();"));
        method.Attributes = MemberAttributes.Public;
        CodeUnitUtil.AddMethod(e.CodeCompileUnit, method, ServiceName);
    }
    /// <summary>
    /// The requested type is ignored; every type maps to the EntryGroup entity.
    /// </summary>
    public override Type GetEntityType(MSAxConfigurableType type, Assembly dynamicProxyAssembly)
    {
        // Assembly.GetType returns null when the name is not found in the compiled proxy, so
        // callers receive null rather than an exception.
        return dynamicProxyAssembly.GetType("AxdEntity_EntryGroup");
    }

    /// <summary>
    /// The service expects a document holding an array, so the single entity is placed into a
    /// one-element EntryGroup array whose element type comes from the generated property.
    /// </summary>
    public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
    {
        // If the proxy lacks this type, GetType returns null and CreateInstance throws.
        var nativeObject = Activator.CreateInstance(dynamicProxyAssembly.GetType("AxdExp_LeanEntryGroup"));
        // The generic entity is converted into the native AxdEntity_EntryGroup type before it is
        // stored in the document.
        var nativeAxdValue = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "AxdEntity_EntryGroup");
        // If the generated property is typed AxdEntity_EntryGroup[], this creates an
        // AxdEntity_EntryGroup[1]. SetValue then throws if the converted value does not fit that
        // element type.
        var nativeAxdArray = Array.CreateInstance(nativeObject.GetType().GetProperty("EntryGroup").PropertyType.GetElementType(), 1);
        nativeAxdArray.SetValue(nativeAxdValue, 0);
        // The new document holds exactly this one entry, and UpdateEntity reads it as
        // EntryGroup[0] to build its RecId key.
        nativeObject.SetPropertyValue("EntryGroup", nativeAxdArray);
        return nativeObject;
    }

    /// <summary>
    /// Only the first EntryGroup is returned; if there is none, the result is null.
    /// </summary>
    public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
    {
        var entities = responseObject.GetPropertyValue<IList<object>>("EntryGroup");
        if (entities != null && entities.Count > 0)
        {
            // The raw native entry is wrapped as it is, without conversion, and tagged with the
            // only configurable type of this definition.
            var msaxEntity = new MSAxEntity(MSAxConfigurableType.LeanScheduleItemEntryGroup, entities[0]);
            return msaxEntity;
        }
        return null;
    }
}
