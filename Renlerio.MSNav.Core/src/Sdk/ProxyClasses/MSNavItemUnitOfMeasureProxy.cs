/*
 * Serves item units of measure with create and read operations. Before the client compiles, the
 * hook adds CreateMultiple, which takes a by-ref DynamicProxyObject array, and ReadMultiple, which
 * takes object filters, to the generated client. Each snippet casts its elements to the service's
 * RenlerioItemUnitOfMeasure types. The public overrides convert entities or filters, call those
 * added methods through ExecuteWithHeader and, for reads, map each result into a new entity. No
 * update or single-entity read is defined here.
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
    internal class MSNavItemUnitOfMeasureProxy : MSNavEntityProxyBase<IItemUnitOfMeasureServiceClient>
    {

        /// <summary>
        /// Shared by the base constructor, MSNavServiceName and the PopulateDynamicObject calls in
        /// CreateMultiple.
        /// </summary>
        private const string WebServiceName = @"RenlerioItemUnitOfMeasure";

        public MSNavItemUnitOfMeasureProxy(NavContext navContext, NetworkCredential credentialOverride = null)
            : base(navContext, credentialOverride, WebServiceName, null)
        {
        }

        protected override string ClientTypeName => @"RenlerioItemUnitOfMeasure_PortClient";

        protected override string MSNavServiceName => WebServiceName;

        protected override MSNavObjectType ObjectType => MSNavObjectType.CODEUNIT;

        public override MSNavEntityType EntityType => MSNavEntityType.ITEM_UNIT_OF_MEASURE;


        /// <summary>
        /// Both added methods are public and have snippet bodies compiled inside the generated
        /// client, which forward to that client's typed overloads of the same names.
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
                        // Passed by ref so that CreateMultiple below can call
                        // proxy.CreateMultiple(ref dynamicObjects).
                        Direction = FieldDirection.Ref
                    }
                }
            };

            // Casts each element to RenlerioItemUnitOfMeasure; an element of another type throws
            // InvalidCastException.
            createMultipleMethod.Statements.Add(new CodeSnippetExpression("var dynamicObjects =  System.Array.ConvertAll(entities, e => (RenlerioItemUnitOfMeasure) e);" + Environment.NewLine + "CreateMultiple(ref dynamicObjects   );"));
            createMultipleMethod.Attributes = MemberAttributes.Public;
            AddMethod(e.CodeCompileUnit, createMultipleMethod);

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


            // Filters must be RenlerioItemUnitOfMeasure_Filter instances at run time.
            readMultipleMethod.Statements.Add(new CodeSnippetExpression("var dynamicFilters =  System.Array.ConvertAll(filters, e => (RenlerioItemUnitOfMeasure_Filter) e);" + Environment.NewLine + "return ReadMultiple(dynamicFilters, bookmarkKey, setSize);"));
            readMultipleMethod.Attributes = MemberAttributes.Public;
            AddMethod(e.CodeCompileUnit, readMultipleMethod);

            // The base hook runs after both AddMethod calls, so both methods are present in the
            // unit it handles.
            base.OnBeforeCodeCompilation(sender, e);
        }


        public override void CreateMultiple(IList<MSNavEntity> entities)
        {
            // One dynamic object is built per entity in list order. The array is held in a local
            // so it can be passed by ref, and an empty list still makes the call.
            var dynamicObjects = entities.Select((e, i) => PopulateDynamicObject(e, WebServiceName)).ToArray();

            ExecuteWithHeader(proxy => proxy.CreateMultiple(ref dynamicObjects));
        }

        public override IList<MSNavEntity> ReadMultiple(IList<MSNavEntityFilter> filters, string bookmarkKey, int setSize)
        {
            // CreateFilter is deferred until ToArray runs inside ExecuteWithHeader, so filter
            // errors appear within that call.
            var dynamicFilters = filters.Select(filter => (object)CreateFilter(filter));

            var results = ExecuteWithHeader(proxy => proxy.ReadMultiple(dynamicFilters.ToArray(), bookmarkKey, setSize));

            // A null results value makes Count() throw ArgumentNullException; otherwise the
            // capacity equals the result count.
            var entities = new List<MSNavEntity>(results.Count());

            foreach (var result in results)
            {
                // Each result is copied into a new entity from CreateEntityInstance, and the
                // service's order is kept.
                var entity = CreateEntityInstance();
                PopulateNavEntityFromDynamicObject(entity, result);

                entities.Add(entity);
            }

            return entities;
        }


    }
}
