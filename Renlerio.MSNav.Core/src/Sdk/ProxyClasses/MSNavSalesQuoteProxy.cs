/*
 * Reads and updates sales quotes, and deletes their lines, through a SOAP client generated at
 * runtime for the RenlerioSalesQuote codeunit. Before compilation, the client gets GetSalesQuote,
 * UpdateSalesQuote and DeleteSalesLine methods, which wrap its Read, Update and Delete_SalesLines
 * operations and are reached through ISalesQuoteServiceClient. GetEntity and UpdateEntity both
 * build an MSNavParentEntity from the returned quote and its SalesLines array. UpdateEntity first
 * fills that array from the entity's changed details. The quote line type name is picked per
 * target, Business Central online or legacy.
 */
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
    internal class MSNavSalesQuoteProxy : MSNavEntityProxyBase<ISalesQuoteServiceClient> {
    #pragma warning restore IDE1006 // Naming Styles

        private const string WebServiceName = "RenlerioSalesQuote";
        private const string DetailsPropertyName = "SalesLines";
        /// <summary>
        /// Which line type name applies is decided by the identifier: the online name for Business
        /// Central online, the legacy one otherwise.
        /// </summary>
        private const string DetailsTypeName_Legacy = "Exp_Sales_Quote_Line";
        private const string DetailsTypeName_D365BCOnline = "Renlerio_Sales_Quote_Line";
        private string getDetailsTypeName() {
            return MSNavSalesQuoteProxy.getDetailsTypeName(Identifier);
        }
        /// <summary>
        /// This overload is static because the constructor initializer passes the result to the
        /// base and cannot reach the instance Identifier at that point.
        /// </summary>
        private static string getDetailsTypeName(NavIdentifier identifier) {
            return identifier.IsD365BusinessCentralOnline() ? MSNavSalesQuoteProxy.DetailsTypeName_D365BCOnline : MSNavSalesQuoteProxy.DetailsTypeName_Legacy;
        }

        internal MSNavSalesQuoteProxy(NavContext navContext, NetworkCredential credentialOverride = null) : base(navContext, credentialOverride, "RenlerioSalesQuote", MSNavSalesQuoteProxy.getDetailsTypeName(navContext.NavIdentifier))
        {
        }

        protected override string ClientTypeName => "RenlerioSalesQuote_PortClient";
        protected override string MSNavServiceName => WebServiceName;
        protected override MSNavObjectType ObjectType => MSNavObjectType.Codeunit;
        public override MSNavEntityType EntityType => MSNavEntityType.SalesQuote;

        protected override void OnBeforeCodeCompilation(
            object sender, BeforeCodeCompilationEventArgs e)
        {
            AddMethodWrapper(e.CodeCompileUnit, "GetSalesQuote", "Read",
                                typeof(DynamicProxyObject),
                                new CodeParameterDeclarationExpression(typeof(string), "No"));

            var updateSalesQuoteMethod = new CodeMemberMethod
            {
                Name = "UpdateSalesQuote",
                ReturnType = new CodeTypeReference(typeof(DynamicProxyObject)),
            };
            updateSalesQuoteMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(DynamicProxyObject), "salesQuoteObject") { Direction = FieldDirection.Ref });
            // Only an object built as RenlerioSalesQuote survives the cast. The quote that Update
            // leaves in dynamicObject is handed back as the method's return value.
            updateSalesQuoteMethod.Statements.Add(new CodeSnippetExpression(@"var dynamicObject =  (RenlerioSalesQuote)salesQuoteObject; 
                     Update(ref dynamicObject); 
                     return dynamicObject"));
            updateSalesQuoteMethod.Attributes = MemberAttributes.Public;
            AddMethod(e.CodeCompileUnit, updateSalesQuoteMethod);

            AddMethodWrapper(e.CodeCompileUnit, "DeleteSalesLine", "Delete_SalesLines",
                             typeof(bool),
                             new CodeParameterDeclarationExpression(typeof(string), "salesItemKey"));
            base.OnBeforeCodeCompilation(sender, e);
        }

        public override MSNavParentEntity GetEntity(string entityId) {
            var salesQuoteObject = ExecuteWithHeader(proxy => proxy.GetSalesQuote(entityId));
            // If the service returns null, GetEntity returns null instead of building an entity.
            if (salesQuoteObject == null) return null;

            return CreateNavObjectFromResponse(salesQuoteObject, MSNavEntityType.SalesQuote, DetailsPropertyName);
        }

        public override MSNavParentEntity UpdateEntity(
            MSNavParentEntity entity)
        {
            var salesQuoteObject = PopulateDynamicObject(entity, WebServiceName);

            // The element type is read from the generated quote class's SalesLines property, and
            // the length equals entity.Details.Count so positions line up with the details.
            var array = Array.CreateInstance(salesQuoteObject.GetType().GetProperty(DetailsPropertyName).PropertyType.GetElementType(), entity.Details.Count);
            for (var i = 0; i < entity.Details.Count; i++) {
                var detailEntity = entity.Details[i];
                // A detail is left out when every property is Unchanged, which includes a detail
                // with no properties, and its slot stays null. For example, with details A, B and
                // C where only A is untouched, the array becomes null, B, C.
                if (detailEntity.Properties.Count(p => p.State == MSNavPropertyState.Unchanged) == detailEntity.Properties.Count)
                    continue;
                var detailDynamicObject = PopulateDynamicObject(detailEntity, getDetailsTypeName());
                array.SetValue(detailDynamicObject, i);
            }
            salesQuoteObject.SetPropertyValue(DetailsPropertyName, array);

            // Sent by ref, so salesQuoteObject may be replaced by the service's version of the
            // quote.
            var updatedSalesQuote = ExecuteWithHeader(proxy => proxy.UpdateSalesQuote(ref salesQuoteObject));

            return CreateNavObjectFromResponse(updatedSalesQuote, MSNavEntityType.SalesQuote, DetailsPropertyName);
        }

        /// <summary>
        /// Deletes one quote line by its Key through the generated DeleteSalesLine wrapper and
        /// returns the service's bool.
        /// </summary>
        public override bool DeleteDetailEntity(MSNavEntity detailEntity) => ExecuteWithHeader(proxy => proxy.DeleteSalesLine(detailEntity.Key));
    }
}
