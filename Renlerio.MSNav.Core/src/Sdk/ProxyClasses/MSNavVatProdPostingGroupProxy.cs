/*
 * Read-only proxy for the RenlerioVatProdPostingGroup page service, with no detail type passed to
 * the base. Before compilation it adds a public ReadMultiple overload to the generated code that
 * accepts object[] filters and casts each to the service's filter type. The ReadMultiple override
 * builds those filters, calls the added overload through ExecuteWithHeader, and maps each returned
 * record onto a new entity.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;
using Renlerio.MSNav.Core.Sdk.EntityModel;
using Renlerio.MSNav.Core.Sdk.ProxyInterfaces;

namespace Renlerio.MSNav.Core.Sdk.ProxyClasses
{
    class MSNavVatProdPostingGroupProxy : MSNavEntityProxyBase<IReadOnlyListServiceClient>
    {
        /// <summary>
        /// Passed to the base as the service type name, returned as MSNavServiceName, and used to
        /// form the filter type name in the injected code.
        /// </summary>
        private const string WebServiceName = "RenlerioVatProdPostingGroup";
        public MSNavVatProdPostingGroupProxy(NavContext navContext, NetworkCredential credentialOverride = null)
            : base(navContext, credentialOverride, WebServiceName, null)
        { }

        protected override string ClientTypeName
        {
            get { return "RenlerioVatProdPostingGroup_PortClient"; }
        }

        protected override string MSNavServiceName
        {
            get { return WebServiceName; }
        }

        protected override MSNavObjectType ObjectType
        {
            get
            {
                return MSNavObjectType.Page;
            }
        }

        public override MSNavEntityType EntityType
        {
            get { return MSNavEntityType.VatProdPostingGroup; }
        }

        protected override void OnBeforeCodeCompilation(object sender, BeforeCodeCompilationEventArgs e)
        {
            var readMultipleWrapper = new CodeMemberMethod()
            {
                Name = "ReadMultiple",
                ReturnType = new CodeTypeReference(typeof(DynamicProxyObject[]))
            };
            readMultipleWrapper.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object[]), "filters"));
            readMultipleWrapper.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "bookmarkKey"));
            readMultipleWrapper.Parameters.Add(new CodeParameterDeclarationExpression(typeof(int), "setSize"));
            readMultipleWrapper.Statements.Add(
                new CodeSnippetExpression(
                     "var dynamicFilters =  System.Array.ConvertAll(filters, e => (" + WebServiceName + "_Filter) e);\r\n" +
                     "return ReadMultiple(dynamicFilters, bookmarkKey, setSize);"));
            readMultipleWrapper.Attributes = MemberAttributes.Public;

            AddMethod(e.CodeCompileUnit, readMultipleWrapper);
            // The base handler runs after the overload has been added.
            base.OnBeforeCodeCompilation(sender, e);
        }

        public override IList<MSNavEntity> ReadMultiple(IList<MSNavEntityFilter> filters, string bookmarkKey, int setSize)
        {
            var dynamicFilters = filters.Select(filter => CreateFilter(filter));
            // dynamicFilters is a deferred Select, so CreateFilter runs for every filter each time
            // this lambda executes.
            var data = ExecuteWithHeader(proxy => proxy.ReadMultiple(dynamicFilters.ToArray(), bookmarkKey, setSize));
            // The list is sized from the record count, and each record fills a fresh entity.
            var results = new List<MSNavEntity>(data.Count());
            foreach (var entry in data)
            {
                var entity = CreateEntityInstance();
                PopulateNavEntityFromDynamicObject(entity, entry);

                results.Add(entity);
            }

            return results;
        }
    }
}
