/*
 * Adapts the RenlerioProdOrderComponent web service to IProductionOrderComponentServiceClient.
 * Before the dynamic client is compiled, it adds three adapters to it: CreateMultiple,
 * ReadMultiple and a single-record Create. Each adapter casts loosely typed arguments to the types
 * generated for the service and calls the client's own method. The public CreateMultiple,
 * ReadMultiple and Create convert entities and filters with the base helpers, call the adapters
 * through ExecuteWithHeader, and rebuild entities from the records the service returns.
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
	internal class MSNavProductionOrderComponentProxy : MSNavEntityProxyBase<IProductionOrderComponentServiceClient>
    {
		/// <summary>
		/// This value doubles as the generated record type name in the snippets and, suffixed with
		/// _Filter, as the filter type name, so it must match the types the service generates.
		/// </summary>
		private const string WebServiceName = "RenlerioProdOrderComponent";

		public MSNavProductionOrderComponentProxy(NavContext navContext, System.Net.NetworkCredential credentialOverride = null)
		: base(navContext, credentialOverride, WebServiceName, null)
		{
		}

		protected override string ClientTypeName => "RenlerioProdOrderComponent_PortClient";
        
		protected override string MSNavServiceName => WebServiceName;

		protected override MSNavObjectType ObjectType => MSNavObjectType.Page;

		public override MSNavEntityType EntityType => MSNavEntityType.ProductionOrderComponent;

		protected override void OnBeforeCodeCompilation(object sender, BeforeCodeCompilationEventArgs e)
        {
			// Taking the name from the interface with nameof keeps the generated member matched to
			// the interface member it implements.
			var createMultiple = new System.CodeDom.CodeMemberMethod
			{
				Name = nameof(Renlerio.MSNav.Core.Sdk.ProxyInterfaces.IProductionOrderComponentServiceClient.CreateMultiple),
				ReturnType = new System.CodeDom.CodeTypeReference(typeof(void))
			};

			// The parameter is ref so the copied-back array reaches the caller. The inner call
			// passes the typed array, and ref needs an exact type match, so it binds to the
			// client's method rather than to this adapter.
			createMultiple.Parameters.Add(new System.CodeDom.CodeParameterDeclarationExpression(typeof(DynamicProxyObject[]), "entities") { Direction = System.CodeDom.FieldDirection.Ref });
			// Each element must be of the generated record type or the cast fails. Records
			// returned by the service fill the converted copy, which is copied back into the array
			// passed in.
			createMultiple.Statements.Add(new System.CodeDom.CodeSnippetExpression(
			$@"var dynamicObjects =  System.Array.ConvertAll(entities, e => ({WebServiceName}) e);
              {nameof(Renlerio.MSNav.Core.Sdk.ProxyInterfaces.IProductionOrderComponentServiceClient.CreateMultiple)}(ref dynamicObjects   );
              entities = System.Array.ConvertAll(dynamicObjects, e => ({typeof(DynamicProxyObject).FullName}) e)"
			));
			createMultiple.Attributes = System.CodeDom.MemberAttributes.Public;
			AddMethod(e.CodeCompileUnit, createMultiple);

            var readMultiple = new System.CodeDom.CodeMemberMethod
            {
                Name = nameof(IProductionOrderComponentServiceClient.ReadMultiple),
                ReturnType = new System.CodeDom.CodeTypeReference(typeof(DynamicProxyObject[]))
            };

            readMultiple.Parameters.Add(new System.CodeDom.CodeParameterDeclarationExpression(typeof(object[]), "filters"));
            readMultiple.Parameters.Add(new System.CodeDom.CodeParameterDeclarationExpression(typeof(string), "bookmarkKey"));
            readMultiple.Parameters.Add(new System.CodeDom.CodeParameterDeclarationExpression(typeof(int), "setSize"));

            // A filter of any other type fails the cast at run time. The generator closes the
            // expression statement, so the return line needs no semicolon of its own.
            readMultiple.Statements.Add(new System.CodeDom.CodeSnippetExpression(
            $@"var dynamicFilters =  System.Array.ConvertAll(filters, e => ({WebServiceName}_Filter) e);
              return {nameof(IProductionOrderComponentServiceClient.ReadMultiple)}(dynamicFilters, bookmarkKey, setSize)"));

            readMultiple.Attributes = System.CodeDom.MemberAttributes.Public;
            AddMethod(e.CodeCompileUnit, readMultiple);

            var create = new System.CodeDom.CodeMemberMethod
            {
                Name = nameof(IProductionOrderComponentServiceClient.Create),
                ReturnType = new System.CodeDom.CodeTypeReference(typeof(void))
            };

            // By ref, so the reassignment at the end of the snippet replaces the caller's
            // reference. An argument that is not the generated record type fails the cast in the
            // snippet.
            create.Parameters.Add(new System.CodeDom.CodeParameterDeclarationExpression(typeof(DynamicProxyObject), "entity") { Direction = System.CodeDom.FieldDirection.Ref });
            // The entity is cast into a new local and that local is passed by ref. The local is
            // then assigned back to the entity, so the caller's reference gets the record the
            // service returned.
            create.Statements.Add(new System.CodeDom.CodeSnippetExpression(
            $@"var dynamicObject =  ({WebServiceName})entity; 
                     {nameof(IProductionOrderComponentServiceClient.Create)}(ref dynamicObject);
                     entity = dynamicObject;"));
            create.Attributes = System.CodeDom.MemberAttributes.Public;
            AddMethod(e.CodeCompileUnit, create);

            // This call comes after all three adapters have been added to the compile unit.
            base.OnBeforeCodeCompilation(sender, e);
        }

        public override void CreateMultiple(System.Collections.Generic.IList<MSNavEntity> entities)
        {
            // Every entity is turned into a record of this service's type. An empty list still
            // results in a call, with an empty array.
            var dynamicObjects = entities.Select((e, i) => PopulateDynamicObject(e,WebServiceName)).ToArray();

            // dynamicObjects is captured and passed by ref, so once the call returns it refers to
            // the array the adapter assigned from the service's reply. That array is what the
            // refill uses.
            ExecuteWithHeader(proxy => proxy.CreateMultiple(ref dynamicObjects));

            RefillNavEntitiesFromDynamicObjects(entities, dynamicObjects);
        }

        public override System.Collections.Generic.IList<MSNavEntity> ReadMultiple(System.Collections.Generic.IList<MSNavEntityFilter> filters, string bookmarkKey, int setSize)
        {
            // The Select is deferred, so CreateFilter runs for each filter only when ToArray is
            // evaluated inside the lambda.
            var dynamicFilters = filters.Select(filter => CreateFilter(filter));

            var dynamicObjects = ExecuteWithHeader(proxy => proxy.ReadMultiple(dynamicFilters.ToArray(), bookmarkKey, setSize));

            // The capacity equals the number of returned records. Each record is copied into a new
            // entity from CreateEntityInstance, keeping service order.
            var navObjects = new System.Collections.Generic.List<MSNavEntity>(dynamicObjects.Count());

            foreach (var dynamicObj in dynamicObjects)
            {
                var navObj = CreateEntityInstance();
                PopulateNavEntityFromDynamicObject(navObj,dynamicObj);
                navObjects.Add(navObj);
            }

            return navObjects;
        }

        /// <summary>
        /// The result is a new entity built from the record the service handed back through ref,
        /// not the entity passed in.
        /// </summary>
        public override MSNavEntity Create(MSNavEntity entity)
        {
            var dynamicObject = PopulateDynamicObject(entity, WebServiceName);

            // Because dynamicObject is captured and passed by ref, after the call it holds the
            // record the adapter assigned back.
            ExecuteWithHeader(proxy => proxy.Create(ref dynamicObject));

            var navObj = CreateEntityInstance();
            PopulateNavEntityFromDynamicObject(navObj, dynamicObject);

            return navObj;
        }
    }
}
