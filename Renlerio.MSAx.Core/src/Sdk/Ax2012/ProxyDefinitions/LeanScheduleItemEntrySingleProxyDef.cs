/*
 * Extends the dynamic proxy for the lean schedule item single-entry service and converts entities
 * to and from its native types. AddExtensionMethods builds CodeDom methods for create, search,
 * update and a connection test, and passes each to the compile unit with ServiceName before the
 * proxy is compiled. Each generated method builds a CallContext from the company and message id it
 * is given. GetEntityAsNativeObject wraps one entity in an AxdExp_LeanEntrySingle so the generated
 * CreateEntity and UpdateEntity can cast it. GetFirstEntityFromResponse reads the first
 * EntrySingle record back out of a response. Every type is looked up by name in the compiled proxy
 * assembly, so these names must match the generated code.
 */
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Utilities.DynamicServiceProxy;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using CodeDom = System.CodeDom;

namespace Renlerio.MSAx.Core.Sdk.Ax2012.ProxyDefinitions
{
    /// <summary>
    /// Class defines how to generate a dynamic proxy for exp_LeanEntrySingleService on the server 
    /// </summary>
    class LeanScheduleItemEntrySingleProxyDef : AxDynamicProxyDef
    {
        /// <summary>
        /// Name of the generated client type. ClientTypeName reports it, and every method built in
        /// AddExtensionMethods is passed with it, so the unqualified create, find, update, Open and
        /// Close calls in the snippets must exist on that client.
        /// </summary>
        private const String ServiceName = "Exp_LeanEntrySingleServiceClient";
        public override string ClientTypeName
        {
            get
            {
                return ServiceName;
            }
        }

        /// <summary>
        /// A new single-element list is built on each read, so this definition is chosen only for
        /// LeanScheduleItemEntrySingle.
        /// </summary>
        public override IEnumerable<MSAxConfigurableType> MSAxConfigurableTypes
        {
            get
            {
                return new List<MSAxConfigurableType>() { MSAxConfigurableType.LeanScheduleItemEntrySingle };
            }
        }

        /// <summary>
        /// Each method body is raw C# snippet text, so it is checked only when the proxy is
        /// compiled. A wrong type or member name in a snippet fails at that point, not when this
        /// method runs.
        /// </summary>
        public override void AddExtensionMethods(BeforeCodeCompilationEventArgs e)
        {
            CodeDom.CodeMemberMethod createEntity = new CodeDom.CodeMemberMethod();
            createEntity.Name = "CreateEntity";
            createEntity.ReturnType = new CodeDom.CodeTypeReference(typeof(object));
            createEntity.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(object), "entityObject"));
            createEntity.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string), "company"));
            createEntity.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // The generated CreateEntity expects the AxdExp_LeanEntrySingle wrapper that
            // GetEntityAsNativeObject builds; any other object makes the cast throw
            // InvalidCastException. It returns whatever the service's create call returns, typed
            // as object.
            createEntity.Statements.Add(new CodeDom.CodeSnippetExpression(@"var entrySingle =  (AxdExp_LeanEntrySingle)entityObject;
                                                           CallContext context = new CallContext();
                                                           context.Company = company;
                                                           context.MessageId = messageId;
                                                           return create(context, entrySingle);"));
            // Public so callers of the compiled client can reach the method, since CodeDom members
            // default to private.
            createEntity.Attributes = CodeDom.MemberAttributes.Public;
            e.CodeCompileUnit.AddMethod(createEntity, ServiceName);


            CodeDom.CodeMemberMethod getEntitiesByEntityKey = new CodeDom.CodeMemberMethod();
            getEntitiesByEntityKey.Name = "GetEntitiesByEntityKey";
            getEntitiesByEntityKey.ReturnType = new CodeDom.CodeTypeReference(typeof(object));
            getEntitiesByEntityKey.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(object), "recordIds"));
            getEntitiesByEntityKey.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string), "company"));
            getEntitiesByEntityKey.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string), "messageId"));
            getEntitiesByEntityKey.Statements.Add(new CodeDom.CodeSnippetExpression(@"throw new NotImplementedException(""The GetEntitiesByEntityKey operation is not implemented for LeanScheduleItemEntrySingle."");"));
            getEntitiesByEntityKey.Attributes = CodeDom.MemberAttributes.Public;
            e.CodeCompileUnit.AddMethod(getEntitiesByEntityKey, ServiceName);

            // The generated GetEntity reads searchParams by position and needs at least five
            // entries: 0 schedule group name, 1 work cell id, 2 inventory dimension id, 3 item id,
            // 4 configuration id. With fewer entries the generated code throws
            // IndexOutOfRangeException.
            CodeDom.CodeMemberMethod getEntityByKeyWord = new CodeDom.CodeMemberMethod();
            getEntityByKeyWord.Name = "GetEntity";
            getEntityByKeyWord.ReturnType = new CodeDom.CodeTypeReference(typeof(object));
            getEntityByKeyWord.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string[]), "searchParams"));
            getEntityByKeyWord.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string), "company"));
            getEntityByKeyWord.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string), "messageId"));
            // Item id and group name are always matched, and work cell only when index 1 is
            // non-empty. A non-empty index 2 matches on InventDimId; otherwise the query matches
            // ConfigId and an InventSiteId equal to the empty string. For example,
            // {"G1","","","I7","C2"} gives ConfigId C2, empty InventSiteId, ItemId I7 and group
            // G1. After find, with no work cell criterion, a result of several records keeps only
            // the first whose first GroupItem has a null work cell, or none. Records with work
            // cells A, null and B reduce to the null one, and a single record passes through
            // unchanged.
            getEntityByKeyWord.Statements.Add(new CodeDom.CodeSnippetExpression(@"CallContext context = new CallContext();
                                                context.Company = company;
                                                context.MessageId = messageId;
                                                var query = new QueryCriteria();
                                                CriteriaElement elementGroupName = new CriteriaElement();
                                                elementGroupName.DataSourceName = ""GroupItem"";
                                                elementGroupName.Operator = Operator.Equal;
                                                elementGroupName.FieldName = ""ScheduleGroup.Name"";
                                                elementGroupName.Value1 = searchParams[0];

                                                CriteriaElement elementWorkCell = null;
                                                if (!string.IsNullOrEmpty(searchParams[1])){
                                                   elementWorkCell = new CriteriaElement();
                                                   elementWorkCell.DataSourceName = ""GroupItem"";
                                                   elementWorkCell.Operator = Operator.Equal;
                                                   elementWorkCell.FieldName = ""ScheduleGroup.WorkCell_WrkCtrId"";
                                                   elementWorkCell.Value1 = searchParams[1];
                                                }

                                                CriteriaElement elementInventDimId = new CriteriaElement();
                                                elementInventDimId.DataSourceName = ""EntrySingle"";
                                                elementInventDimId.Operator = Operator.Equal;
                                                elementInventDimId.FieldName = ""InventDimId"";
                                                elementInventDimId.Value1 = searchParams[2];

                                                CriteriaElement elementItemId = new CriteriaElement();
                                                elementItemId.DataSourceName = ""EntrySingle"";
                                                elementItemId.Operator = Operator.Equal;
                                                elementItemId.FieldName = ""ItemId"";
                                                elementItemId.Value1 = searchParams[3];

                                                CriteriaElement elementConfigId = new CriteriaElement();
                                                elementConfigId.DataSourceName = ""InventDim"";
                                                elementConfigId.Operator = Operator.Equal;
                                                elementConfigId.FieldName = ""ConfigId"";
                                                elementConfigId.Value1 = searchParams[4];

                                                CriteriaElement elementInventSiteId = new CriteriaElement();
                                                elementInventSiteId.DataSourceName = ""InventDim"";
                                                elementInventSiteId.Operator = Operator.Equal;
                                                elementInventSiteId.FieldName = ""InventSiteId"";
                                                elementInventSiteId.Value1 = string.Empty;

                                                if (!string.IsNullOrEmpty(searchParams[2])) {
                                                   if (elementWorkCell != null){
                                                      query.CriteriaElement = new CriteriaElement[] { elementInventDimId, elementItemId, elementGroupName, elementWorkCell };
                                                   }
                                                   else{
                                                      query.CriteriaElement = new CriteriaElement[] { elementInventDimId, elementItemId, elementGroupName };
                                                   }
                                                }
                                                else {
                                                   if (elementWorkCell != null){
                                                      query.CriteriaElement = new CriteriaElement[] { elementConfigId, elementInventSiteId, elementItemId, elementGroupName, elementWorkCell };
                                                   }
                                                   else{
                                                      query.CriteriaElement = new CriteriaElement[] { elementConfigId, elementInventSiteId, elementItemId, elementGroupName };
                                                   }
                                                }

                                                var result = find(context, query);
                                                
                                                // because search will not let us find null values on workcenter we need manually filter it here
                                                if (elementWorkCell == null && result.EntrySingle != null && result.EntrySingle.Count() > 1){
                                                   var nullWorkCenter = result.EntrySingle.FirstOrDefault(r => r.GroupItem[0].ScheduleGroup.WorkCell_WrkCtrId == null);
                                                   result.EntrySingle = nullWorkCenter == null ? new AxdEntity_EntrySingle[0] : new AxdEntity_EntrySingle[] { nullWorkCenter };
                                                }

                                                return result;"));

            getEntityByKeyWord.Attributes = CodeDom.MemberAttributes.Public;
            e.CodeCompileUnit.AddMethod(getEntityByKeyWord, ServiceName);


            // No ReturnType is set, so the generated UpdateEntity returns void. It keys the update
            // on the RecId of the first EntrySingle record only, so the wrapper needs at least one
            // record whose RecId came from an earlier read. Any other records are passed along in
            // entrySingle but add no key.
            CodeDom.CodeMemberMethod updateEntity = new CodeDom.CodeMemberMethod();
            updateEntity.Name = "UpdateEntity";
            updateEntity.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(object), "entityObject") { Direction = CodeDom.FieldDirection.In });
            updateEntity.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string), "company"));
            updateEntity.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string), "messageId"));
            updateEntity.Statements.Add(new CodeDom.CodeSnippetExpression(@"var entrySingle =  (AxdExp_LeanEntrySingle)entityObject; 
                                      CallContext context = new CallContext();
                                      context.Company = company;
                                      context.MessageId = messageId;
                                      EntityKey singleEntryKey = new EntityKey();
                                      singleEntryKey.KeyData = new KeyField[] { new KeyField { Field = ""RecId"", Value = entrySingle.EntrySingle[0].RecId.ToString() } };
                                      update(context, new [] { singleEntryKey }, entrySingle);"));
            updateEntity.Attributes = CodeDom.MemberAttributes.Public;
            e.CodeCompileUnit.AddMethod(updateEntity, ServiceName);

            CodeDom.CodeMemberMethod entityExists = new CodeDom.CodeMemberMethod();
            entityExists.Name = "EntityExists";
            entityExists.ReturnType = new CodeDom.CodeTypeReference(typeof(bool));
            entityExists.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string), "entityId"));
            entityExists.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string), "company"));
            entityExists.Parameters.Add(new CodeDom.CodeParameterDeclarationExpression(typeof(string), "messageId"));
            entityExists.Statements.Add(new CodeDom.CodeSnippetExpression(@"throw new NotImplementedException(""The EntityExists operation is not implemented for LeanScheduleItemEntrySingle."");"));
            entityExists.Attributes = CodeDom.MemberAttributes.Public;
            e.CodeCompileUnit.AddMethod(entityExists, ServiceName);

            // The generated TestConnection calls Open and then Close on the client, so an
            // unreachable endpoint shows up as an exception, while a successful test returns
            // nothing.
            CodeDom.CodeMemberMethod testConnection = new CodeDom.CodeMemberMethod();
            testConnection.Name = "TestConnection";
            testConnection.Statements.Add(new CodeDom.CodeSnippetExpression(@"Open();
                                       Close();"));
            testConnection.Attributes = CodeDom.MemberAttributes.Public;
            e.CodeCompileUnit.AddMethod(testConnection, ServiceName);

        }
        
        /// <summary>
        /// Returns the record type AxdEntity_EntrySingle whatever type is passed, not the
        /// AxdExp_LeanEntrySingle wrapper that the service calls take. Assembly.GetType returns
        /// null if the proxy has no type with that name.
        /// </summary>
        public override Type GetEntityType(MSAxConfigurableType type, Assembly dynamicProxyAssembly)
        {
            return dynamicProxyAssembly.GetType("AxdEntity_EntrySingle");
        }

        /// <summary>
        /// Builds the object that the generated CreateEntity and UpdateEntity cast: a new
        /// AxdExp_LeanEntrySingle whose EntrySingle array holds exactly the one converted entity.
        /// </summary>
        public override object GetEntityAsNativeObject(MSAxEntity entity, Assembly dynamicProxyAssembly)
        {
            var axdExpLeanEntrySingleType = dynamicProxyAssembly.GetType("AxdExp_LeanEntrySingle");
            var axdExpLeanEntrySingle = Activator.CreateInstance(axdExpLeanEntrySingleType);

            var entrySingle = DynamicEntityUtil.CreateObjectFromDynamicEntity(entity, dynamicProxyAssembly, "AxdEntity_EntrySingle");

            // The array takes its element type from the EntrySingle property rather than being an
            // object[], so the reflection set below receives an array of the declared type.
            var entryArray = Array.CreateInstance(axdExpLeanEntrySingle.GetType().GetProperty("EntrySingle").PropertyType.GetElementType(), 1);
            entryArray.SetValue(entrySingle, 0);

            Extensions.SetPropertyValue(axdExpLeanEntrySingle, "EntrySingle", entryArray);

            return axdExpLeanEntrySingle;
        }

        public override object GetEntitiesAsNativeObject(IEnumerable<MSAxEntity> entities, Assembly dynamicProxyAssembly)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reads EntrySingle from a response such as the one GetEntity returns. It gives null when
        /// that list is null or empty; otherwise only the first record is wrapped and any others
        /// are ignored.
        /// </summary>
        public override MSAxEntity GetFirstEntityFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            var entitiesWrapper = Extensions.GetPropertyValue<IList<object>>(responseObject, "EntrySingle");
            if (entitiesWrapper != null && entitiesWrapper.Count > 0)
            {
                MSAxEntity entity = new MSAxEntity(MSAxConfigurableType.LeanScheduleItemEntrySingle, entitiesWrapper[0]);
                return entity;
            }

            return null;
        }

        public override IEnumerable<MSAxEntity> GetEntitiesFromResponse(object responseObject, Assembly dynamicProxyAssembly)
        {
            throw new NotImplementedException();
        }
    }
}
