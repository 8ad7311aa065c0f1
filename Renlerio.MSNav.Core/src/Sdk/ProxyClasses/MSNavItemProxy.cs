/*
 * Adapts the item web service to the generic entity model. Before the generated client is
 * compiled, the hook adds CreateMultiple, ReadMultiple and UpdateMultiple overloads that take
 * DynamicProxyObject or object arrays and cast them to the service's RenlerioItem types, plus a
 * wrapper for GetItem. The public overrides then turn MSNavEntity lists into dynamic objects and
 * call those added members through ExecuteWithHeader. Read results are mapped back into new entity
 * instances. The overrides depend on the hook, because the members they call exist only in the
 * compiled client.
 */
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;
using Renlerio.MSNav.Core.Sdk.EntityModel;
using Renlerio.MSNav.Core.Sdk.ProxyInterfaces;
using System;
using System.Collections.Generic;
using System.CodeDom;
using System.Linq;
using System.Net;

namespace Renlerio.MSNav.Core.Sdk.ProxyClasses
{
    /// <summary>
    /// Proxy for the item web service; generated client methods take DynamicProxyObject types and
    /// cast them to the service's RenlerioItem types.
    /// </summary>
    internal class MSNavItemProxy : MSNavEntityProxyBase<IItemServiceClient>
    {

        /// <summary>
        /// This one name feeds the base constructor, MSNavServiceName and every
        /// PopulateDynamicObject call, so changing it changes all three together.
        /// </summary>
        private const string WebServiceName = @"RenlerioItem";

        public MSNavItemProxy(NavContext navContext, NetworkCredential credentialOverride = null)
            : base(navContext, credentialOverride, WebServiceName, null)
        {
        }

        protected override string ClientTypeName => @"RenlerioItem_PortClient";

        protected override string MSNavServiceName => WebServiceName;

        protected override MSNavObjectType ObjectType => MSNavObjectType.CODEUNIT;

        public override MSNavEntityType EntityType => MSNavEntityType.ITEM;


        /// <summary>
        /// Each added member is a public method whose body is a raw C# snippet. The snippet is
        /// compiled inside the generated client, so the names RenlerioItem and RenlerioItem_Filter
        /// must resolve there.
        /// </summary>
        protected override void OnBeforeCodeCompilation(Object sender, BeforeCodeCompilationEventArgs e)
        {
            var createMultipleMethod = new CodeMemberMethod
            {
                Name = "CreateMultiple",
                ReturnType = new CodeTypeReference(typeof(void)),
                Parameters = {
                    new CodeParameterDeclarationExpression(typeof(DynamicProxyObject[]), "entities")
                    {
                        // A by-ref parameter is needed here because CreateMultiple below calls
                        // proxy.CreateMultiple(ref dynamicObjects).
                        Direction = FieldDirection.Ref
                    }
                }
            };

            // The snippet casts each element to RenlerioItem and calls the client's own
            // CreateMultiple overload; an element of another runtime type throws
            // InvalidCastException.
            createMultipleMethod.Statements.Add(new CodeSnippetExpression("var dynamicObjects =  System.Array.ConvertAll(entities, e => (RenlerioItem) e);" + Environment.NewLine + "CreateMultiple(ref dynamicObjects   );"));
            createMultipleMethod.Attributes = MemberAttributes.Public;
            AddMethod(e.CodeCompileUnit, createMultipleMethod);

            // The wrapper is built from GetItem, the name "Read", a DynamicProxyObject return type
            // and one string parameter "No". GetEntity calls it as proxy.GetItem(entityId).
            AddMethodWrapper(
                e.CodeCompileUnit,
                nameof(IItemServiceClient.GetItem),
                "Read",
                typeof(DynamicProxyObject),
                new CodeParameterDeclarationExpression(typeof(string), "No")
            );

            var readMultipleMethod = new CodeMemberMethod
            {
                Name = "ReadMultiple",
                ReturnType = new CodeTypeReference(typeof(DynamicProxyObject[])),
                Parameters = {
                    new CodeParameterDeclarationExpression(typeof(object[]), "filters"),
                    new CodeParameterDeclarationExpression(typeof(string), "bookmarkKey"),
                    new CodeParameterDeclarationExpression(typeof(int), "setSize")
                }
            };


            // Filters come in as object[] so callers need no compile-time filter type; each must
            // be a RenlerioItem_Filter at run time.
            readMultipleMethod.Statements.Add(new CodeSnippetExpression("var dynamicFilters =  System.Array.ConvertAll(filters, e => (RenlerioItem_Filter) e);" + Environment.NewLine + "return ReadMultiple(dynamicFilters, bookmarkKey, setSize);"));
            readMultipleMethod.Attributes = MemberAttributes.Public;
            AddMethod(e.CodeCompileUnit, readMultipleMethod);

            var updateMethod = new CodeMemberMethod
            {
                Name = "UpdateMultiple",
                ReturnType = new CodeTypeReference(typeof(void)),
                Parameters = {
                    new CodeParameterDeclarationExpression(typeof(DynamicProxyObject[]), "entities")
                    {
                        Direction = FieldDirection.Ref
                    }
                }
            };

            // This mirrors the CreateMultiple snippet: the elements are cast to RenlerioItem and
            // handed by ref to the client's own UpdateMultiple.
            updateMethod.Statements.Add(new CodeSnippetExpression("var dynamicObjects =  System.Array.ConvertAll(entities, e => (RenlerioItem) e);" + Environment.NewLine + "UpdateMultiple(ref dynamicObjects   );"));
            updateMethod.Attributes = MemberAttributes.Public;
            AddMethod(e.CodeCompileUnit, updateMethod);

            // The base hook runs last, so the unit it receives already holds the added methods.
            base.OnBeforeCodeCompilation(sender, e);
        }


        public override void CreateMultiple(IList<MSNavEntity> entities)
        {
            // Entities keep their order, one dynamic object each. ToArray gives a local array that
            // can be passed by ref, and an empty list still leads to a call with an empty array.
            var dynamicObjects = entities.Select((e, i) => PopulateDynamicObject(e, WebServiceName)).ToArray();

            ExecuteWithHeader(proxy => proxy.CreateMultiple(ref dynamicObjects));
        }

        public override MSNavParentEntity GetEntity(string entityId)
        {
            // A null response yields null. Any other response is cast to MSNavParentEntity, which
            // throws if CreateNavObjectFromResponse returns another entity type.
            var response = ExecuteWithHeader(proxy => proxy.GetItem(entityId));

            return response == null ? null : (MSNavParentEntity)CreateNavObjectFromResponse(response, EntityType, null);
        }

        public override IList<MSNavEntity> ReadMultiple(IList<MSNavEntityFilter> filters, string bookmarkKey, int setSize)
        {
            // The Select is lazy, so CreateFilter runs only when ToArray executes inside the
            // lambda below, and its exceptions surface within ExecuteWithHeader.
            var dynamicFilters = filters.Select(filter => (object)CreateFilter(filter));

            var results = ExecuteWithHeader(proxy => proxy.ReadMultiple(dynamicFilters.ToArray(), bookmarkKey, setSize));

            // The list is pre-sized to the result count. A null results value would make Count()
            // throw ArgumentNullException.
            var entities = new List<MSNavEntity>(results.Count());

            foreach (var result in results)
            {
                // Each result gets a fresh entity from CreateEntityInstance, filled from the
                // dynamic object, and the service's order is kept.
                var entity = CreateEntityInstance();
                PopulateNavEntityFromDynamicObject(entity, result);

                entities.Add(entity);
            }

            return entities;
        }

        public override void UpdateMultiple(IList<MSNavEntity> entities)
        {
            // This is built the same way as in CreateMultiple, then passed by ref to the generated
            // UpdateMultiple.
            var dynamicObjects = entities.Select((e, i) => PopulateDynamicObject(e, WebServiceName)).ToArray();

            ExecuteWithHeader(proxy => proxy.UpdateMultiple(ref dynamicObjects));
        }


    }
}
