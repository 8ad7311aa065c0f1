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
    abstract class MSNavMutableProductionOrderProxyBase : MSNavEntityProxyBase<IMutableProductionOrderServiceClient>
    {
        /// <summary>
        /// Name of the parent type's property holding the line records; UpdateEntity reads its
        /// array element type, and response conversion is given it to find the details.
        /// </summary>
        protected const string DetailsPropertyName = "ProdOrderLines";

        protected MSNavMutableProductionOrderProxyBase(NavContext navContext, NetworkCredential credentialOverride, string proxyServiceTypeName, string proxyServiceDetailTypeName)
            : base(navContext, credentialOverride, proxyServiceTypeName, proxyServiceDetailTypeName)
        { }

        protected override MSNavObjectType ObjectType
        {
            get
            {
                return MSNavObjectType.Page;
            }
        }

        protected override void OnBeforeCodeCompilation(object sender, BeforeCodeCompilationEventArgs e)
        {
            // Adds GetProductionOrder, taking a string named No and returning DynamicProxyObject,
            // tied to Read through AddMethodWrapper; GetEntity calls it below.
            AddMethodWrapper(e.CodeCompileUnit, "GetProductionOrder", "Read", typeof(DynamicProxyObject), new CodeParameterDeclarationExpression(typeof(string), "No"));

            var updateObject = new CodeMemberMethod
            {
                Name = "UpdateProductionOrder",
                ReturnType = new CodeTypeReference(typeof(DynamicProxyObject))
            };
            // The parameter is ref because the snippet passes its record by ref and then returns
            // the local, so whatever that local holds after the call is the result.
            updateObject.Parameters.Add(new CodeParameterDeclarationExpression(typeof(DynamicProxyObject), "prodOrderObject") { Direction = FieldDirection.Ref });
            // A snippet expression becomes one statement and CodeDom appends its semicolon, which
            // is why "return dynamicObject" has none; the cast turns the loose DynamicProxyObject
            // into the concrete type named by ParentEntityTypeName.
            updateObject.Statements.Add(
                new CodeSnippetExpression(
                     "var dynamicObject =  (" + ParentEntityTypeName + ")prodOrderObject; \r\n" +
                     "                     Update(ref dynamicObject); \r\n" +
                     "                     return dynamicObject"));

            updateObject.Attributes = MemberAttributes.Public;

            AddMethod(e.CodeCompileUnit, updateObject);

            var createObject = new CodeMemberMethod
            {
                Name = "CreateProductionOrder",
                ReturnType = new CodeTypeReference(typeof(DynamicProxyObject))
            };
            createObject.Parameters.Add(new CodeParameterDeclarationExpression(typeof(DynamicProxyObject), "prodOrderObject") { Direction = FieldDirection.Ref });
            createObject.Statements.Add(
                new CodeSnippetExpression(
                     "var dynamicObject =  (" + ParentEntityTypeName + ")prodOrderObject; \r\n" +
                     "                     Create(ref dynamicObject); \r\n" +
                     "                     return dynamicObject"));

            createObject.Attributes = MemberAttributes.Public;

            AddMethod(e.CodeCompileUnit, createObject);

            var deleteMethod = new CodeMemberMethod
            {
                Name = "DeleteProductionOrder",
                ReturnType = new CodeTypeReference(typeof(bool))
            };
            deleteMethod.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "prodOrderKey") { Direction = FieldDirection.In });
            deleteMethod.Statements.Add(
                new CodeSnippetExpression(
                     "return Delete(prodOrderKey)"));

            deleteMethod.Attributes = MemberAttributes.Public;

            AddMethod(e.CodeCompileUnit, deleteMethod);

            var readMultipleWrapper = new CodeMemberMethod
            {
                Name = "ReadMultipleProductionOrders",
                ReturnType = new CodeTypeReference(typeof(DynamicProxyObject[]))
            };
            readMultipleWrapper.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object[]), "filters"));
            readMultipleWrapper.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "bookmarkKey"));
            readMultipleWrapper.Parameters.Add(new CodeParameterDeclarationExpression(typeof(int), "setSize"));
            readMultipleWrapper.Statements.Add(
                new CodeSnippetExpression(
                     "var dynamicFilters =  System.Array.ConvertAll(filters, e => (" + ParentEntityTypeName + "_Filter) e);\r\n" +
                     "return ReadMultiple(dynamicFilters, bookmarkKey, setSize);"));
            readMultipleWrapper.Attributes = MemberAttributes.Public;

            AddMethod(e.CodeCompileUnit, readMultipleWrapper);
            // The base handler runs after these additions, so it sees the compile unit with all
            // five methods in place.
            base.OnBeforeCodeCompilation(sender, e);
        }

        public override MSNavParentEntity GetEntity(string entityId)
        {
            // The wrapper is declared to return DynamicProxyObject, hence the cast before
            // conversion.
            var result = ExecuteWithHeader(proxy => proxy.GetProductionOrder(entityId));

            return CreateNavObjectFromResponse((DynamicProxyObject)result, EntityType, DetailsPropertyName);
        }

        public override MSNavParentEntity UpdateEntity(MSNavParentEntity entity)
        {
            var dynamicObject = PopulateDynamicObject(entity, ParentEntityTypeName);

            // The element type comes from the ProdOrderLines property's array type and the length
            // equals the detail count; this throws if the parent type lacks that property.
            var detailArray = Array.CreateInstance(dynamicObject.GetType().GetProperty(DetailsPropertyName).PropertyType.GetElementType(), entity.Details.Count);

            for (int i = 0; i < entity.Details.Count; i++)
            {
                var item = entity.Details[i];
                // Lines whose properties are all Unchanged stay null in the array. With three
                // lines where only the second is unchanged, the array is [line0, null, line2]. A
                // line with no properties counts as unchanged, since 0 equals 0.
                if (item.Properties.Count(p => p.State == MSNavPropertyState.Unchanged) != item.Properties.Count)
                {
                    var subItem = PopulateDynamicObject(item, ChildEntityTypeName);
                    detailArray.SetValue(subItem, i);
                }
            }

            // Puts the array on the parent object before the update, replacing any details
            // PopulateDynamicObject set.
            dynamicObject.SetPropertyValue(DetailsPropertyName, detailArray);

            // The object returned by the wrapper, not the local, is what gets converted back to an
            // entity.
            var result = ExecuteWithHeader(proxy => proxy.UpdateProductionOrder(ref dynamicObject));

            return CreateNavObjectFromResponse(result, EntityType, DetailsPropertyName);
        }

        public override MSNavEntity Create(MSNavEntity entity)
        {
            var dynamicObject = PopulateDynamicObject(entity, ParentEntityTypeName);

            // No detail array is built here; only what PopulateDynamicObject places on the parent
            // object is sent.
            var result = ExecuteWithHeader(proxy => proxy.CreateProductionOrder(ref dynamicObject));

            return CreateNavObjectFromResponse(result, this.EntityType, DetailsPropertyName);
        }

        public override bool DeleteEntity(MSNavEntity entity)
        {
            // Only the entity's Key is sent, and the wrapper's boolean is returned unchanged.
            var result = ExecuteWithHeader(proxy => proxy.DeleteProductionOrder(entity.Key));

            return result;
        }

        public override IList<MSNavEntity> ReadMultiple(IList<MSNavEntityFilter> filters, string bookmarkKey, int setSize)
        {
            var dynamicFilters = filters.Select(filter => CreateFilter(filter));
            // Materialising the filters first means CreateFilter runs once per filter, before the
            // call is handed to ExecuteWithHeader.
            var filterArray = dynamicFilters.ToArray();
            var data = ExecuteWithHeader(proxy => proxy.ReadMultipleProductionOrders(filterArray, bookmarkKey, setSize));
            // The list is sized from the record count; each record becomes a fresh entity filled
            // by PopulateNavEntityFromDynamicObject.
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
