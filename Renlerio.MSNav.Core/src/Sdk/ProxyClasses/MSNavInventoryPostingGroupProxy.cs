/*
 * Lists inventory posting groups from a NAV codeunit service through a client generated at run
 * time. Before compilation it adds a ReadMultiple to that client that takes untyped filters and
 * casts them to RenlerioInventoryPostingGroup_Filter. The public ReadMultiple builds filters by
 * reflection, calls that generated member through ExecuteWithHeader and converts each returned
 * record into an MSNavEntity. Only the parent type is registered, because the child type name
 * passed to the base is null.
 */
using Renlerio.MPC.Common.Integration.MSNav;
using System.Collections.Generic;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;
using Renlerio.MSNav.Core.Sdk.EntityModel;
using Renlerio.MSNav.Core.Sdk.ProxyInterfaces;
using System.Linq;
using System.CodeDom;
using System.Net;

namespace Renlerio.MSNav.Core.Sdk.ProxyClasses
{
    internal class MSNavInventoryPostingGroupProxy : 
        MSNavEntityProxyBase<IReadOnlyListServiceClient>
    {
        /// <summary>
        /// Passed to the base as the parent type name and returned as MSNavServiceName, so filter
        /// and field type names are derived from it.
        /// </summary>
        private const string WebServiceName = "RenlerioInventoryPostingGroup";

        public MSNavInventoryPostingGroupProxy(
            NavContext navContext, 
            NetworkCredential credentialOverride = null) : 
            base(navContext, credentialOverride, WebServiceName, null)
        {
        }
 
        protected override string ClientTypeName
        {
            get { return "RenlerioInventoryPostingGroup_PortClient"; }
        }

        protected override string MSNavServiceName
        {
            get { return WebServiceName; }
        }

        protected override MSNavObjectType ObjectType
        {
            get { return MSNavObjectType.Codeunit; }
        }
        public override MSNavEntityType EntityType
        {
            get { return MSNavEntityType.InventoryPostingGroup; }
        }
        //---------------------------------------------------------------------------------
        protected override void OnBeforeCodeCompilation(
            object sender,
            BeforeCodeCompilationEventArgs e)
        {
            // Declares a public ReadMultiple(object[], string, int) on the generated client,
            // matching the call in ReadMultiple below.
            CodeMemberMethod codeMemberMethodReadMultiple = new CodeMemberMethod();
            codeMemberMethodReadMultiple.Name = "ReadMultiple";
            codeMemberMethodReadMultiple.ReturnType = new CodeTypeReference(typeof(DynamicProxyObject[]));
            codeMemberMethodReadMultiple.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object[]), "filters"));
            codeMemberMethodReadMultiple.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "bookmarkKey"));
            codeMemberMethodReadMultiple.Parameters.Add(new CodeParameterDeclarationExpression(typeof(int), "setSize"));
            // Each element is cast to RenlerioInventoryPostingGroup_Filter before the typed
            // overload is called; any other element type throws InvalidCastException at call time.
            codeMemberMethodReadMultiple.Statements.Add(new CodeSnippetExpression(@"var dynamicFilters =  System.Array.ConvertAll(filters, e => (RenlerioInventoryPostingGroup_Filter) e);
return ReadMultiple(dynamicFilters, bookmarkKey, setSize);"));
            codeMemberMethodReadMultiple.Attributes = MemberAttributes.Public;
            // Added before the base handler is called, so the base handler sees the compile unit
            // with this member already in it.
            AddMethod(e.CodeCompileUnit, codeMemberMethodReadMultiple);
            //--------------------------------------------------------------------------------
            base.OnBeforeCodeCompilation(sender, e);
        }
        //--------------------------------------------------------------------------------------------------------------
        public override IList<MSNavEntity> ReadMultiple(
            IList<MSNavEntityFilter> filters, 
            string bookmarkKey, 
            int setSize)
        {
            // Filters are created lazily; with an empty list the service receives an empty array,
            // and a FieldName that is not an enum member makes Enum.Parse throw inside the lambda.
            IEnumerable<object> dynamicFilters = filters.Select(filter => CreateFilter(filter));
            DynamicProxyObject[] dynObjects =ExecuteWithHeader(
            proxy => proxy.ReadMultiple(dynamicFilters.ToArray(), bookmarkKey, setSize));
            // Capacity equals the number of returned records, for example three records give a
            // list of capacity three.
            var entities =
                 new List<MSNavEntity>(dynObjects.Count());
            foreach (var dynObject in dynObjects)
            {
                // Each entity starts as a new InventoryPostingGroup entity and is then filled from
                // its dynamic object.
                var entity = CreateEntityInstance();
                PopulateNavEntityFromDynamicObject(entity, dynObject);
                entities.Add(entity);
            }
            return entities;
        }
    }
}
