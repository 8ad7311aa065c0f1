/*
 * Shared base for proxies bound to IProductionOrderServiceClient. Before the dynamic client is
 * compiled, it adds three adapters. GetProductionOrder is generated by AddMethodWrapper with the
 * client's Read name and a string No parameter. DeleteProductionOrder forwards to Delete.
 * ReadMultipleProductionOrders casts filters to the parent entity's generated filter type and then
 * calls ReadMultiple. The public GetEntity, DeleteEntity and ReadMultiple reach the service only
 * through these adapters, via ExecuteWithHeader. Derived proxies supply the type names to the
 * constructor.
 */
using System;
using System.Linq;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;
using Renlerio.MSNav.Core.Sdk.ProxyInterfaces;
using Renlerio.MSNav.Core.Sdk.EntityModel;
using System.Collections.Generic;

namespace Renlerio.MSNav.Core.Sdk.ProxyClasses
{
    internal abstract class MSNavProductionOrderProxyBase : MSNavEntityProxyBase<IProductionOrderServiceClient>
    {
        /// <summary>
        /// GetEntity passes this name along to CreateNavObjectFromResponse. Because it is
        /// protected, derived proxies can use it too.
        /// </summary>
        protected const string DetailsPropertyName = "Exp_ProdOrderLines";

        /// <summary>
        /// Both type names go unchanged to the base constructor. Each derived proxy chooses its
        /// own.
        /// </summary>
        protected MSNavProductionOrderProxyBase(NavContext navContext, System.Net.NetworkCredential credentialOverride, string proxyServiceTypeName, string proxyServiceDetailTypeName)
            : base(navContext, credentialOverride, proxyServiceTypeName, proxyServiceDetailTypeName)
        {
        }

        protected override Renlerio.MPC.Common.Integration.MSNav.MSNavObjectType ObjectType => Renlerio.MPC.Common.Integration.MSNav.MSNavObjectType.Page;
        
        protected override void OnBeforeCodeCompilation(object sender, BeforeCodeCompilationEventArgs e)
        {
            // The arguments are the adapter name taken from the interface, the client method name
            // Read, the return type, and a single string parameter named No.
            AddMethodWrapper(e.CodeCompileUnit,
                nameof(IProductionOrderServiceClient.GetProductionOrder),
                "Read",
                typeof(DynamicProxyObject),
                new System.CodeDom.CodeParameterDeclarationExpression(typeof(string), "No"));

            var delete = new System.CodeDom.CodeMemberMethod
            {
                Name = nameof(IProductionOrderServiceClient.DeleteProductionOrder),
                ReturnType = new System.CodeDom.CodeTypeReference(typeof(bool))
            };

            delete.Parameters.Add(
                new System.CodeDom.CodeParameterDeclarationExpression(typeof(string), "prodOrderKey")
                {
                    Direction = System.CodeDom.FieldDirection.In
                });
            // The adapter's own name differs from Delete, so this call reaches the client's method
            // and does not recurse. The generator supplies the closing semicolon.
            delete.Statements.Add(new System.CodeDom.CodeSnippetExpression("return Delete(prodOrderKey)"));
            delete.Attributes = System.CodeDom.MemberAttributes.Public;
            AddMethod(e.CodeCompileUnit, delete);

            var readMultiple = new System.CodeDom.CodeMemberMethod
            {
                Name = nameof(IProductionOrderServiceClient.ReadMultipleProductionOrders),
                ReturnType = new System.CodeDom.CodeTypeReference(typeof(DynamicProxyObject[]))
            };

            readMultiple.Parameters.Add(new System.CodeDom.CodeParameterDeclarationExpression(typeof(object[]), "filters"));
            readMultiple.Parameters.Add(new System.CodeDom.CodeParameterDeclarationExpression(typeof(string), "bookmarkKey"));
            readMultiple.Parameters.Add(new System.CodeDom.CodeParameterDeclarationExpression(typeof(int), "setSize"));

            // Here the filter type name comes from ParentEntityTypeName and not from a fixed
            // constant, so each derived proxy casts to its own generated filter type. A filter of
            // any other type fails the cast at run time.
            readMultiple.Statements.Add(new System.CodeDom.CodeSnippetExpression(
            $@"var dynamicFilters =  System.Array.ConvertAll(filters, e => ({ParentEntityTypeName}_Filter) e);
              return ReadMultiple(dynamicFilters, bookmarkKey, setSize)"));
            readMultiple.Attributes = System.CodeDom.MemberAttributes.Public;
            AddMethod(e.CodeCompileUnit, readMultiple);


            // This runs only after the three adapters are in the compile unit.
            base.OnBeforeCodeCompilation(sender, e);
        }

        public override MSNavParentEntity GetEntity(string entityId)
        {
            var dynamicObj = ExecuteWithHeader(proxy => proxy.GetProductionOrder(entityId));
            // The record is fetched by the key given, and EntityType comes from the concrete
            // proxy.
            return CreateNavObjectFromResponse(dynamicObj, EntityType, DetailsPropertyName);
        }

        public override bool DeleteEntity(MSNavEntity entity)
        {
            // Only entity.Key is sent, and the boolean the generated Delete returns is passed
            // straight back.
            return ExecuteWithHeader(proxy => proxy.DeleteProductionOrder(entity.Key));
        }

        public override IList<MSNavEntity> ReadMultiple(IList<MSNavEntityFilter> filters, string bookmarkKey, int setSize)
        {
            // ToArray runs before the call here, so each filter is converted once, outside the
            // lambda.
            var dynamicFilters = filters.Select(filter => CreateFilter(filter)).ToArray();

            var dynamicObjects = ExecuteWithHeader(proxy => proxy.ReadMultipleProductionOrders(dynamicFilters, bookmarkKey, setSize));


            // The list is sized to the returned record count. Every record becomes a new entity
            // from CreateEntityInstance, in service order.
            var navObjects = new List<MSNavEntity>(dynamicObjects.Count());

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
