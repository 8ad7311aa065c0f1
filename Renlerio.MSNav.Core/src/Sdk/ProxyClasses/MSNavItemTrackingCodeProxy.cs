/*
 * Exposes item tracking codes as a read-only list. The compilation hook adds only a ReadMultiple
 * overload taking object filters to the generated client. The ReadMultiple override builds
 * filters, calls that overload through ExecuteWithHeader and maps each returned dynamic object
 * into a new entity. No create or update path is defined here.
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
    internal class MSNavItemTrackingCodeProxy : MSNavEntityProxyBase<IReadOnlyListServiceClient>
    {

        /// <summary>
        /// This name is passed to the base constructor and returned as MSNavServiceName.
        /// </summary>
        private const string WebServiceName = @"RenlerioItemTrackingCode";

        public MSNavItemTrackingCodeProxy(NavContext navContext, NetworkCredential credentialOverride = null)
            : base(navContext, credentialOverride, WebServiceName, null)
        {
        }

        protected override string ClientTypeName => @"RenlerioItemTrackingCode_PortClient";

        protected override string MSNavServiceName => WebServiceName;

        protected override MSNavObjectType ObjectType => MSNavObjectType.CODEUNIT;

        public override MSNavEntityType EntityType => MSNavEntityType.ITEM_TRACKING_CODE;

        /// <summary>
        /// The single added method is public and uses a snippet body that casts the filters and
        /// forwards to the client's typed ReadMultiple.
        /// </summary>
        protected override void OnBeforeCodeCompilation(Object sender, BeforeCodeCompilationEventArgs e)
        {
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


            // Each filter must be a RenlerioItemTrackingCode_Filter at run time or the cast
            // throws.
            readMultipleMethod.Statements.Add(new CodeSnippetExpression("var dynamicFilters =  System.Array.ConvertAll(filters, e => (RenlerioItemTrackingCode_Filter) e);" + Environment.NewLine + "return ReadMultiple(dynamicFilters, bookmarkKey, setSize);"));
            readMultipleMethod.Attributes = MemberAttributes.Public;
            AddMethod(e.CodeCompileUnit, readMultipleMethod);

            // The base hook is called after AddMethod, so the unit it sees includes ReadMultiple.
            base.OnBeforeCodeCompilation(sender, e);
        }

        public override IList<MSNavEntity> ReadMultiple(IList<MSNavEntityFilter> filters, string bookmarkKey, int setSize)
        {
            // The filters are produced lazily; CreateFilter runs when ToArray is evaluated inside
            // ExecuteWithHeader.
            var dynamicFilters = filters.Select(filter => (object)CreateFilter(filter));

            var results = ExecuteWithHeader(proxy => proxy.ReadMultiple(dynamicFilters.ToArray(), bookmarkKey, setSize));

            // Count() on a null result throws ArgumentNullException; otherwise the list is sized
            // to match.
            var entities = new List<MSNavEntity>(results.Count());

            foreach (var result in results)
            {
                // Each result yields a new entity, filled in the order the service returns them.
                var entity = CreateEntityInstance();
                PopulateNavEntityFromDynamicObject(entity, result);

                entities.Add(entity);
            }

            return entities;
        }
    }
}
