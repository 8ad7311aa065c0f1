using System;
using System.CodeDom;
using System.Linq;
using System.Net;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;
using Renlerio.MSNav.Core.Sdk.EntityModel;
using Renlerio.MSNav.Core.Sdk.ProxyInterfaces;

namespace Renlerio.MSNav.Core.Sdk.ProxyClasses {
    #pragma warning disable IDE1006 // Naming Styles
    // ReSharper disable once InconsistentNaming
    internal class MSNavSalesOrderProxy : MSNavEntityProxyBase<ISalesOrderServiceClient> {
    #pragma warning restore IDE1006 // Naming Styles

        private const string WebServiceName = "RenlerioSalesOrder";
        private const string DetailsPropertyName = "SalesLines";
        /// <summary>
        /// The line type name differs by target: the legacy name is used unless the identifier
        /// reports Business Central online.
        /// </summary>
        private const string DetailsTypeName_Legacy = "Exp_Sales_Order_Line";
        private const string DetailsTypeName_D365BCOnline = "Renlerio_Sales_Order_Line";
        private string getDetailsTypeName() {
            return MSNavSalesOrderProxy.getDetailsTypeName(Identifier);
        }
        /// <summary>
        /// This method is static so the constructor initializer can call it, because instance
        /// members such as Identifier cannot be used there.
        /// </summary>
        private static string getDetailsTypeName(NavIdentifier identifier) {
            return identifier.IsD365BusinessCentralOnline() ? MSNavSalesOrderProxy.DetailsTypeName_D365BCOnline : MSNavSalesOrderProxy.DetailsTypeName_Legacy;
        }

        internal MSNavSalesOrderProxy(NavContext navContext, NetworkCredential credentialOverride = null) : base(navContext, credentialOverride, "RenlerioSalesOrder", MSNavSalesOrderProxy.getDetailsTypeName(navContext.NavIdentifier))
        {
        }

        protected override string ClientTypeName => "RenlerioSalesOrder_PortClient";
        protected override string MSNavServiceName => WebServiceName;
        protected override MSNavObjectType ObjectType => MSNavObjectType.Codeunit;
        public override MSNavEntityType EntityType => MSNavEntityType.SalesOrder;

        protected override void OnBeforeCodeCompilation(
            object sender, BeforeCodeCompilationEventArgs e)
        {
            AddMethodWrapper(e.CodeCompileUnit, "GetSalesOrder", "Read",
                            typeof(DynamicProxyObject),
                            new CodeParameterDeclarationExpression(typeof(string), "No"));

            var updateSalesOrderMethod = new CodeMemberMethod
            {
                Name = "UpdateSalesOrder",
                ReturnType = new CodeTypeReference(typeof(DynamicProxyObject)),
            };
            updateSalesOrderMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(DynamicProxyObject), "salesOrderObject") { Direction = FieldDirection.Ref });
            // The snippet casts the argument to RenlerioSalesOrder, so only an object built for
            // that type works. The result of Update comes back through the return value, which
            // UpdateEntity uses.
            updateSalesOrderMethod.Statements.Add(new CodeSnippetExpression(@"var dynamicObject =  (RenlerioSalesOrder)salesOrderObject; 
                     Update(ref dynamicObject); 
                     return dynamicObject"));
            updateSalesOrderMethod.Attributes = MemberAttributes.Public;
            AddMethod(e.CodeCompileUnit, updateSalesOrderMethod);

            AddMethodWrapper(e.CodeCompileUnit, "DeleteSalesLine", "Delete_SalesLines",
                             typeof(bool),
                             new CodeParameterDeclarationExpression(typeof(string), "salesItemKey"));
            base.OnBeforeCodeCompilation(sender, e);
        }

        public override MSNavParentEntity GetEntity(string entityId) {
            var salesOrderObject = ExecuteWithHeader(proxy => proxy.GetSalesOrder(entityId));
            // A null response is passed on as null rather than built into an entity.
            if (salesOrderObject == null) return null;

            return CreateNavObjectFromResponse(salesOrderObject, MSNavEntityType.SalesOrder, DetailsPropertyName);
        }

        public override MSNavParentEntity UpdateEntity(
            MSNavParentEntity entity)
        {
            var salesOrderObject = PopulateDynamicObject(entity, WebServiceName);

            // The array is typed from the SalesLines property of the generated order class and has
            // one slot per detail, so index i stays matched to entity.Details[i].
            var array = Array.CreateInstance(salesOrderObject.GetType().GetProperty(DetailsPropertyName).PropertyType.GetElementType(), entity.Details.Count);
            for (var i = 0; i < entity.Details.Count; i++) {
                var detailEntity = entity.Details[i];
                // A detail whose properties are all Unchanged, or that has no properties, is
                // skipped and its slot stays null. For example, with three details where only the
                // second is untouched, the array holds a line, null, a line.
                if (detailEntity.Properties.Count(p => p.State == MSNavPropertyState.Unchanged) == detailEntity.Properties.Count)
                    continue;
                var detailDynamicObject = PopulateDynamicObject(detailEntity, getDetailsTypeName());
                array.SetValue(detailDynamicObject, i);
            }
            salesOrderObject.SetPropertyValue(DetailsPropertyName, array);

            var updatedSalesOrder = ExecuteWithHeader(proxy => proxy.UpdateSalesOrder(ref salesOrderObject));

            return CreateNavObjectFromResponse(updatedSalesOrder, MSNavEntityType.SalesOrder, DetailsPropertyName);
        }

        /// <summary>
        /// Deletes one order line by its Key through the generated DeleteSalesLine wrapper and
        /// returns the service's bool.
        /// </summary>
        public override bool DeleteDetailEntity(MSNavEntity detailEntity) => ExecuteWithHeader(proxy => proxy.DeleteSalesLine(detailEntity.Key));
    }
}
