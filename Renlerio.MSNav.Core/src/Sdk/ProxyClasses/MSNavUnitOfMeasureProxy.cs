using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;
using Renlerio.MSNav.Core.Sdk.EntityModel;
using Renlerio.MSNav.Core.Sdk.ProxyInterfaces;

namespace Renlerio.MSNav.Core.Sdk.ProxyClasses {

    #pragma warning disable IDE1006 // Naming Styles
    // ReSharper disable InconsistentNaming

    /// <summary>
    /// Proxy object for accessing MSNav's UnitOfMeasure codeunit.
    /// </summary>

    internal class MSNavUnitOfMeasureProxy : MSNavEntityProxyBase<IReadOnlyListServiceClient> {

    #pragma warning restore IDE1006 // Naming Styles
    // ReSharper restore InconsistentNaming

        private const string WebServiceName = "RenlerioUnitOfMeasure";

        /// <summary>
        /// No detail-line type applies, so null is passed, and the service name matches
        /// WebServiceName.
        /// </summary>
        public MSNavUnitOfMeasureProxy(NavContext navContext, NetworkCredential credentialOverride = null) : base(navContext, credentialOverride, "RenlerioUnitOfMeasure", null)
        {
        }

        protected override string ClientTypeName => "RenlerioUnitOfMeasure_PortClient";
        protected override string MSNavServiceName => WebServiceName;
        protected override MSNavObjectType ObjectType => MSNavObjectType.Codeunit;
        public override MSNavEntityType EntityType => MSNavEntityType.UnitOfMeasure;

        protected override void OnBeforeCodeCompilation(
            object sender, BeforeCodeCompilationEventArgs e)
        {

            var readMultipleMethod = new CodeMemberMethod {
                Name = "ReadMultiple",
                ReturnType = new CodeTypeReference(typeof(DynamicProxyObject[]))
            };
            readMultipleMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object[]), "filters"));
            readMultipleMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "bookmarkKey"));
            readMultipleMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(int), "setSize"));
            // Any filter that is not a RenlerioUnitOfMeasure_Filter makes the cast throw. The
            // typed array then selects the service's ReadMultiple overload instead of this
            // wrapper.
            readMultipleMethod.Statements.Add(new CodeSnippetExpression(
@"var dynamicFilters =  System.Array.ConvertAll(filters, e => (RenlerioUnitOfMeasure_Filter) e);
return ReadMultiple(dynamicFilters, bookmarkKey, setSize);"));
            readMultipleMethod.Attributes = MemberAttributes.Public;
            AddMethod(e.CodeCompileUnit, readMultipleMethod);

            base.OnBeforeCodeCompilation(sender, e);
        }

        public override IList<MSNavEntity> ReadMultiple(IList<MSNavEntityFilter> filters, string bookmarkKey, int setSize) {
            // Select is lazy, so CreateFilter runs for each filter only when ToArray executes
            // inside the lambda.
            var dynamicFilters = filters.Select(filter => CreateFilter(filter));

            var dynamicObjects = ExecuteWithHeader(proxy => proxy.ReadMultiple(dynamicFilters.ToArray(), bookmarkKey, setSize));

            // Entities keep the order of the returned records. bookmarkKey and setSize are passed
            // through unchanged, so paging is left to the service.
            var entities = new List<MSNavEntity>(dynamicObjects.Count());
            foreach (var dynamicObject in dynamicObjects) {
                var entity = CreateEntityInstance();
                PopulateNavEntityFromDynamicObject(entity, dynamicObject);
                entities.Add(entity);
            }
            return entities;
        }
    }
}
