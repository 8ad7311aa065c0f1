/*
 * Adapts the RenlerioProdOrderCmpCmt web service to IProductionOrderCommentServiceClient by adding
 * adapter methods to the dynamically generated client before it is compiled. The CreateMultiple
 * and ReadMultiple adapters take loosely typed arrays and cast them to the record and filter types
 * generated for this service. At run time, the public CreateMultiple and ReadMultiple turn
 * entities and filters into dynamic objects. They call the adapters through ExecuteWithHeader and
 * turn the returned records back into entities.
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
	internal class MSNavProductionOrderComponentCommentProxy : MSNavEntityProxyBase<IProductionOrderCommentServiceClient>
	{
		/// <summary>
		/// Besides naming the service, this value is spliced into the generated snippets as the
		/// record type name and, with a _Filter suffix, as the filter type name, so it has to match
		/// those generated types.
		/// </summary>
		private const string WebServiceName = "RenlerioProdOrderCmpCmt";

		public MSNavProductionOrderComponentCommentProxy(NavContext navContext, System.Net.NetworkCredential credentialOverride = null)
		: base(navContext, credentialOverride, WebServiceName, null)
		{
		}

		protected override string ClientTypeName => "RenlerioProdOrderCmpCmt_PortClient";
        
		protected override string MSNavServiceName => WebServiceName;

		protected override MSNavObjectType ObjectType => MSNavObjectType.Page;

		public override MSNavEntityType EntityType => MSNavEntityType.ProductionOrderComponentComment;

		protected override void OnBeforeCodeCompilation(object sender, BeforeCodeCompilationEventArgs e)
		{
			// The name comes from the interface through nameof, so the generated member always
			// carries exactly the name the interface declares.
			var createMultiple = new System.CodeDom.CodeMemberMethod
			{
				Name = nameof(Renlerio.MSNav.Core.Sdk.ProxyInterfaces.IProductionOrderCommentServiceClient.CreateMultiple),
				ReturnType = new System.CodeDom.CodeTypeReference(typeof(void))
			};

			// ref lets the array built after the service call replace the caller's array. A ref
			// argument must match its parameter type exactly, so the snippet's inner
			// CreateMultiple call, which passes the typed array, cannot bind back to this wrapper.
			createMultiple.Parameters.Add(new System.CodeDom.CodeParameterDeclarationExpression(typeof(DynamicProxyObject[]), "entities") { Direction = System.CodeDom.FieldDirection.Ref });
			// The snippet casts every element to the generated record type; an element of any
			// other type makes the cast fail at run time. The converted array is a new array, so
			// records written back by the service are copied back into the caller's array.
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

            // Any filter that is not of the generated filter type fails the cast at run time. The
            // code generator ends the expression statement itself, which is why the final return
            // line carries no semicolon.
            readMultiple.Statements.Add(new System.CodeDom.CodeSnippetExpression(
            $@"var dynamicFilters =  System.Array.ConvertAll(filters, e => ({WebServiceName}_Filter) e);
              return {nameof(IProductionOrderCommentServiceClient.ReadMultiple)}(dynamicFilters, bookmarkKey, setSize)"

            ));
            readMultiple.Attributes = System.CodeDom.MemberAttributes.Public;
            AddMethod(e.CodeCompileUnit, readMultiple);

            // This runs only after both adapters are in the compile unit, so the base works on a
            // unit that already contains them.
            base.OnBeforeCodeCompilation(sender, e);
        }

        public override void CreateMultiple(System.Collections.Generic.IList<MSNavEntity> entities)
        {
            // Each entity becomes a record of this service's type. An empty list gives an empty
            // array, which is still sent to the service.
            var dynamicObjects = entities.Select((e, i) => PopulateDynamicObject(e, WebServiceName)).ToArray();

            // The captured local is passed by ref, so after the call it holds the array the
            // adapter assigned. For example, three entities go out as three records, and the
            // refill below receives whatever array came back.
            ExecuteWithHeader(proxy => proxy.CreateMultiple(ref dynamicObjects));

            RefillNavEntitiesFromDynamicObjects(entities, dynamicObjects);
        }

        public override System.Collections.Generic.IList<MSNavEntity> ReadMultiple(System.Collections.Generic.IList<MSNavEntityFilter> filters, string bookmarkKey, int setSize)
        {
            // Select is deferred here. CreateFilter runs for each filter only when ToArray is
            // evaluated inside the lambda passed to ExecuteWithHeader.
            var dynamicFilters = filters.Select(filter => CreateFilter(filter));
            
            var dynamicObjects = ExecuteWithHeader(proxy => proxy.ReadMultiple(dynamicFilters.ToArray(), bookmarkKey, setSize));

            // The list is sized to the returned record count. Each record then gets a fresh entity
            // from CreateEntityInstance, filled in service order.
            var navObjects = new System.Collections.Generic.List<MSNavEntity>(dynamicObjects.Count());

            foreach (var dynamicObj in dynamicObjects)
            {
                var navObj = CreateEntityInstance();
                PopulateNavEntityFromDynamicObject(navObj,dynamicObj);
                navObjects.Add(navObj);
            }

            return navObjects;
        }
    }
}
