using System;
using System.Collections.Generic;
using System.CodeDom;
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
    /// Proxy object for accessing MSNav's SalesComment codeunit.
    /// </summary>

    internal class MSNavSalesCommentProxy : MSNavEntityProxyBase<ISalesCommentServiceClient>
    {

    #pragma warning restore IDE1006 // Naming Styles
    // ReSharper restore InconsistentNaming

        private const string WebServiceName = "RenlerioSalesComment";

        /// <summary>
        /// The service name passed here is the same text as WebServiceName, and the last argument
        /// is null because no detail-line type applies.
        /// </summary>
        public MSNavSalesCommentProxy(NavContext navContext, NetworkCredential credentialOverride = null) : base(navContext, credentialOverride, "RenlerioSalesComment", null)
        {
        }

        protected override string ClientTypeName => "RenlerioSalesComment_PortClient";
        protected override string MSNavServiceName => WebServiceName;
        protected override MSNavObjectType ObjectType => MSNavObjectType.Codeunit;
        public override MSNavEntityType EntityType => MSNavEntityType.SalesComment;

        protected override void OnBeforeCodeCompilation(
            object sender, BeforeCodeCompilationEventArgs e)
        {
            // The generated method overloads the client's own CreateMultiple. Inside the snippet,
            // the typed array argument selects the service's overload that takes
            // RenlerioSalesComment[], not this wrapper.
            var createMultipleMethod = new CodeMemberMethod
            {
                Name = "CreateMultiple",
                ReturnType = new CodeTypeReference(typeof(void)),
            };
            createMultipleMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(DynamicProxyObject[]), "entities") { Direction = FieldDirection.Ref });
            // Each element is cast to the generated comment type; an element of any other type
            // makes the cast throw at runtime. The records the service returns are copied back
            // into the array passed in.
            createMultipleMethod.Statements.Add(new CodeSnippetExpression(
@"var dynamicObjects =  System.Array.ConvertAll(entities, e => (RenlerioSalesComment) e);
CreateMultiple(ref dynamicObjects   );
entities = System.Array.ConvertAll(dynamicObjects, e => (Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration.DynamicProxyObject) e);"));
            createMultipleMethod.Attributes = MemberAttributes.Public;
            AddMethod(e.CodeCompileUnit, createMultipleMethod);

            var readMultipleMethod = new CodeMemberMethod {
                Name = "ReadMultiple",
                ReturnType = new CodeTypeReference(typeof(DynamicProxyObject[]))
            };
            // Each filter must be a RenlerioSalesComment_Filter instance, such as those
            // CreateFilter builds in ReadMultiple below. The snippet casts every element and
            // throws on any other type.
            readMultipleMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object[]), "filters"));
            readMultipleMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "bookmarkKey"));
            readMultipleMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(int), "setSize"));
            readMultipleMethod.Statements.Add(new CodeSnippetExpression(
@"var dynamicFilters =  System.Array.ConvertAll(filters, e => (RenlerioSalesComment_Filter) e);
return ReadMultiple(dynamicFilters, bookmarkKey, setSize);"));
            readMultipleMethod.Attributes = MemberAttributes.Public;
            AddMethod(e.CodeCompileUnit, readMultipleMethod);

            base.OnBeforeCodeCompilation(sender, e);
        }

        public override void CreateMultiple(IList<MSNavEntity> entities)
        {
            // Every entity is converted, whatever its property states; the array is passed by ref
            // and may be replaced by the service, whose records then fill the entities.
            var dynamicObjects = entities.Select((e, i) => PopulateDynamicObject(e, WebServiceName)).ToArray();
            ExecuteWithHeader(proxy => proxy.CreateMultiple(ref dynamicObjects));

            // Copies the records now held in dynamicObjects back into the caller's entities, so
            // the same list objects carry the service's values.
            RefillNavEntitiesFromDynamicObjects(entities, dynamicObjects);
        }

        public override IList<MSNavEntity> ReadMultiple(IList<MSNavEntityFilter> filters, string bookmarkKey, int setSize) {
            // Select is lazy, so CreateFilter runs for each filter only when ToArray is reached
            // inside the lambda passed to ExecuteWithHeader.
            var dynamicFilters = filters.Select(filter => CreateFilter(filter));

            var dynamicObjects = ExecuteWithHeader(proxy => proxy.ReadMultiple(dynamicFilters.ToArray(), bookmarkKey, setSize));

            // One new entity is made per returned record, in the service's order, and an empty
            // result gives an empty list.
            var entities = new List<MSNavEntity>(dynamicObjects.Count());
            foreach (var dynamicObject in dynamicObjects) {
                var entity = CreateEntityInstance();
                PopulateNavEntityFromDynamicObject(entity, dynamicObject);
                entities.Add(entity);
            }
            return entities;
        }

        /// <summary>
        /// Only the entity's Key reaches the service, and the service's bool result is returned as
        /// is.
        /// </summary>
        public override bool DeleteEntity(MSNavEntity entity) => ExecuteWithHeader(proxy => proxy.Delete(entity.Key));
    }
}
