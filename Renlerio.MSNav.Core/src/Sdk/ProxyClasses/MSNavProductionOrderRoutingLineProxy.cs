/*
 * Wraps the production order routing line page web service as an entity proxy that turns entity
 * lists into service records and back. Before the runtime-generated client is compiled, it adds
 * CreateMultiple and ReadMultiple overloads to that client. These overloads take loosely typed
 * arrays and cast each element to the service's own record or filter type, so the generated code
 * can be called with DynamicProxyObject arrays. The public CreateMultiple and ReadMultiple methods
 * convert entities and filters, then call those overloads through ExecuteWithHeader, which may
 * attach an OAuth header.
 */
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using Renlerio.MSNav.Core.Sdk.EntityModel;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;
using Renlerio.MSNav.Core.Sdk.ProxyInterfaces;

namespace Renlerio.MSNav.Core.Sdk.ProxyClasses
{
    internal class MSNavProductionOrderRoutingLineProxy : MSNavEntityProxyBase<IProductionOrderRoutingServiceClient>
    {
        /// <summary>
        /// This one name is the web service name and also the record type name given to
        /// PopulateDynamicObject, so the generated assembly must hold a record type by this exact
        /// name.
        /// </summary>
        private const string WebServiceName = "RenlerioProdOrderRouting";

        #region Constructors

        public MSNavProductionOrderRoutingLineProxy(NavContext navContext, System.Net.NetworkCredential credentialOverride = null)
            : base(navContext, credentialOverride, WebServiceName, null)
        {
        }

        #endregion //ctors

        #region External

        protected override string ClientTypeName
        {
            // Must match the generated client class exactly: the base finds it by a case-sensitive
            // name comparison in the CodeDOM and by Assembly.GetType after compilation.
            get { return "RenlerioProdOrderRouting_PortClient"; }
        }

        protected override string MSNavServiceName
        {
            get { return WebServiceName; }
        }

        protected override Renlerio.MPC.Common.Integration.MSNav.MSNavObjectType ObjectType
        {
            // Page is passed to the identifier's web service URL builder together with the service
            // name.
            get { return Renlerio.MPC.Common.Integration.MSNav.MSNavObjectType.Page; }
        }

        public override Renlerio.MPC.Common.Integration.MSNav.MSNavEntityType EntityType
        {
            get { return Renlerio.MPC.Common.Integration.MSNav.MSNavEntityType.ProductionOrderRoutingLine; }
        }

        /// <summary>
        /// Runs on the generated CodeDOM, so the methods added here are compiled into the client
        /// class itself and can call its typed overloads directly.
        /// </summary>
        protected override void OnBeforeCodeCompilation(object sender, BeforeCodeCompilationEventArgs e)
        {
            // When we generate our proxy, we need to use a more specific typed interface
            // than what's supplied by the interface type constraint on this proxy base.

            var createMultipleMethod = new CodeMemberMethod
                                           {
                                               Name = "CreateMultiple",
                                               ReturnType = new CodeTypeReference(typeof(void))
                                           };
            // The parameter is ref so the generated method's signature keeps the ref of the typed
            // CreateMultiple it forwards to.
            createMultipleMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(DynamicProxyObject[]), "entities")
                                                    {
                                                        Direction = FieldDirection.Ref
                                                    });
            // Each element is cast to the service's generated record type, and the typed
            // CreateMultiple overload is called with that converted array.
            createMultipleMethod.Statements.Add(new CodeSnippetExpression(
                "var dynamicObjects =  System.Array.ConvertAll(entities, e => (RenlerioProdOrderRouting) e);\r\n" +
                "CreateMultiple(ref dynamicObjects   );"));
            createMultipleMethod.Attributes = MemberAttributes.Public;
            AddMethod(e.CodeCompileUnit, createMultipleMethod);

            var readMultipleMethod = new CodeMemberMethod
                                         {
                                             Name = "ReadMultiple",
                                             ReturnType = new CodeTypeReference(typeof(DynamicProxyObject[]))
                                         };
            readMultipleMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object[]), "filters"));
            readMultipleMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "bookmarkKey"));
            readMultipleMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(int), "setSize"));
            // Each filter is cast to the service's generated filter type, and the typed
            // ReadMultiple result is returned as the DynamicProxyObject array the signature
            // declares.
            readMultipleMethod.Statements.Add(new CodeSnippetExpression(
               "var dynamicFilters =  System.Array.ConvertAll(filters, e => (RenlerioProdOrderRouting_Filter) e);\r\n" +
               "return ReadMultiple(dynamicFilters, bookmarkKey, setSize);"));
            readMultipleMethod.Attributes = MemberAttributes.Public;
            AddMethod(e.CodeCompileUnit, readMultipleMethod);

            // The base then adds GetInnerChannel to the same client class and makes the class
            // implement the proxy interface.
            base.OnBeforeCodeCompilation(sender, e);
        }

        public override void CreateMultiple(IList<MSNavEntity> entities)
        {
            // Each entity becomes one record that holds only its changed properties plus its Key,
            // and all of them are sent in a single call.
            var dynamicObjects = (from e in entities
                                  select PopulateDynamicObject(e, WebServiceName)).ToArray();

            ExecuteWithHeader(proxy =>
            {
                proxy.CreateMultiple(ref dynamicObjects);
            });

        }

        public override IList<MSNavEntity> ReadMultiple(IList<MSNavEntityFilter> filters, string bookmarkKey, int setSize)
        {
            // The query is deferred and is only materialised by ToArray inside the lambda, when
            // the proxy call runs.
            var dynamicFilters = from filter in filters
                                 select CreateFilter(filter);

            var dynamicEntities = ExecuteWithHeader(
                proxy => proxy.ReadMultiple(dynamicFilters.ToArray(), bookmarkKey, setSize));

            // Every returned record becomes a fresh entity whose properties are all marked
            // Unchanged; three records give a list of three entities in service order.
            var entityList = new List<MSNavEntity>(dynamicEntities.Count());

            foreach (var dynamicEntity in dynamicEntities)
            {
                var entity = CreateEntityInstance();
                PopulateNavEntityFromDynamicObject(entity, dynamicEntity);
                entityList.Add(entity);
            }

            return entityList;
        }

        #endregion //External
    }
}
