/*
 * Adapts the RenlerioProdOrderRtgCmt web service to the same IProductionOrderCommentServiceClient
 * interface that the component comment proxy uses. Each proxy compiles against the record type
 * generated for its own service. Before compilation, CreateMultiple and ReadMultiple adapters are
 * added that cast loosely typed arrays to this service's record and filter types. The public
 * CreateMultiple and ReadMultiple turn entities and filters into dynamic objects, call the
 * adapters through ExecuteWithHeader, and rebuild entities from what the service returns.
 */
using System;
using System.Linq;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;
using Renlerio.MSNav.Core.Sdk.ProxyInterfaces;
using Renlerio.MSNav.Core.Sdk.EntityModel;
using Renlerio.MSNav.Core.Sdk.ProxyClasses;

namespace Renlerio.MSNav.Core.Sdk.ProxyClasses
{
	internal class MSNavProductionOrderRoutingCommentProxy : MSNavEntityProxyBase<IProductionOrderCommentServiceClient>
    {
        /// <summary>
        /// This value is also spliced into the snippets as the record type name and, with _Filter
        /// appended, as the filter type name, so it has to match the generated types.
        /// </summary>
        private const string WebServiceName = "RenlerioProdOrderRtgCmt";

        public MSNavProductionOrderRoutingCommentProxy(NavContext navContext, System.Net.NetworkCredential credentialOverride = null)
        : base(navContext, credentialOverride, WebServiceName, null)
        {
        }

        protected override string ClientTypeName => "RenlerioProdOrderRtgCmt_PortClient";

        protected override string MSNavServiceName => WebServiceName;

        protected override MSNavObjectType ObjectType => MSNavObjectType.Page;

        public override MSNavEntityType EntityType => MSNavEntityType.ProductionOrderRoutingComment;

        protected override void OnBeforeCodeCompilation(object sender, BeforeCodeCompilationEventArgs e)
        {
            // nameof on the interface member ties the generated name to the interface, so the two
            // cannot drift apart.
            var createMultiple = new System.CodeDom.CodeMemberMethod
            {
                Name = nameof(Renlerio.MSNav.Core.Sdk.ProxyInterfaces.IProductionOrderCommentServiceClient.CreateMultiple),
                ReturnType = new System.CodeDom.CodeTypeReference(typeof(void))
            };

            // This is a ref parameter so the array converted back after the call replaces the
            // caller's. The inner call passes the typed array, and ref demands an exact type
            // match, so it binds to the client's method and never to this adapter.
            createMultiple.Parameters.Add(new System.CodeDom.CodeParameterDeclarationExpression(typeof(DynamicProxyObject[]), "entities") { Direction = System.CodeDom.FieldDirection.Ref });
            // Elements that are not of the generated record type fail the cast at run time.
            // Records written back by the service fill the converted copy, which is copied back
            // into the caller's array.
            createMultiple.Statements.Add(new System.CodeDom.CodeSnippetExpression(
            $@"var dynamicObjects =  System.Array.ConvertAll(entities, e => ({WebServiceName}) e);
              {nameof(Renlerio.MSNav.Core.Sdk.ProxyInterfaces.IProductionOrderCommentServiceClient.CreateMultiple)}(ref dynamicObjects   );
              entities = System.Array.ConvertAll(dynamicObjects, e => ({typeof(DynamicProxyObject).FullName}) e)"

            ));
            createMultiple.Attributes = System.CodeDom.MemberAttributes.Public;
            AddMethod(e.CodeCompileUnit, createMultiple);

            var readMultiple = new System.CodeDom.CodeMemberMethod
            {
                Name = nameof(IProductionOrderCommentServiceClient.ReadMultiple),
                ReturnType = new System.CodeDom.CodeTypeReference(typeof(DynamicProxyObject[]))
            };

            readMultiple.Parameters.Add(new System.CodeDom.CodeParameterDeclarationExpression(typeof(object[]), "filters"));
            readMultiple.Parameters.Add(new System.CodeDom.CodeParameterDeclarationExpression(typeof(string), "bookmarkKey"));
            readMultiple.Parameters.Add(new System.CodeDom.CodeParameterDeclarationExpression(typeof(int), "setSize"));

            // A filter of any other type fails the cast at run time. The code generator appends
            // the final semicolon, which is why the return line has none.
            readMultiple.Statements.Add(new System.CodeDom.CodeSnippetExpression(
            $@"var dynamicFilters =  System.Array.ConvertAll(filters, e => ({WebServiceName}_Filter) e);
              return {nameof(IProductionOrderCommentServiceClient.ReadMultiple)}(dynamicFilters, bookmarkKey, setSize)"));


            readMultiple.Attributes = System.CodeDom.MemberAttributes.Public;
            AddMethod(e.CodeCompileUnit, readMultiple);


            // This runs after both adapters have been added to the compile unit.
            base.OnBeforeCodeCompilation(sender, e);
        }

        public override void CreateMultiple(System.Collections.Generic.IList<MSNavEntity> entities)
        {
            // Each entity becomes a record of this service's type. With an empty list, an empty
            // array is still sent.
            var dynamicObjects = entities.Select((e, i) => PopulateDynamicObject(e, WebServiceName))
                .ToArray();

            // The captured local goes by ref, so after the call it points to the array the adapter
            // built from the service's reply. For example, two comments go out as two records, and
            // the refill receives whatever array came back.
            ExecuteWithHeader(proxy => proxy.CreateMultiple(ref dynamicObjects));

            RefillNavEntitiesFromDynamicObjects(entities, dynamicObjects);
        }

        public override System.Collections.Generic.IList<MSNavEntity> ReadMultiple(
        System.Collections.Generic.IList<MSNavEntityFilter> filters,
            string bookmarkKey,
            int setSize)
        {
            // The Select is deferred, so CreateFilter runs for each filter only when ToArray is
            // evaluated inside the lambda given to ExecuteWithHeader.
            var dynamicFilters = filters.Select(filter => CreateFilter(filter));

            var dynamicObjects =
                ExecuteWithHeader(proxy =>
                    proxy.ReadMultiple(dynamicFilters.ToArray(), bookmarkKey, setSize));

            // The capacity matches the returned record count. Every record is copied into a fresh
            // entity, keeping the order the service returned.
            var navObjects = new System.Collections.Generic.List<MSNavEntity>(dynamicObjects.Count());

            foreach (var dynamicObj in dynamicObjects)
            {
                var navObj = CreateEntityInstance();
                PopulateNavEntityFromDynamicObject(navObj, dynamicObj);
                navObjects.Add(navObj);
            }

            return navObjects;
        }

    }
}
