/*
 * Reads customers from a NAV web service through a client class that is generated and compiled at
 * run time. Before compilation it adds two members to that client: GetCustomer, which goes to the
 * service's Read operation, and a ReadMultiple that accepts untyped filters. GetEntity and
 * ReadMultiple then call those members through ExecuteWithHeader and turn each returned
 * DynamicProxyObject into a NAV entity. Filters are built by reflection against the filter and
 * field types of the compiled assembly, so every read depends on that assembly holding those
 * types.
 */
using Renlerio.MPC.Common.Integration.MSNav;
using System.Collections.Generic;
using System.Linq;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;
using Renlerio.MSNav.Core.Sdk.EntityModel;
using Renlerio.MSNav.Core.Sdk.ProxyInterfaces;
using System.CodeDom;
using System;
using System.Net;

namespace Renlerio.MSNav.Core.Sdk.ProxyClasses
{
    internal class MSNavCustomerProxy : 
        MSNavEntityProxyBase<ICustomerServiceClient>
    {
        /// <summary>
        /// Serves both as the parent entity type name handed to the base constructor and as
        /// MSNavServiceName, so the generated record type and the service share this name.
        /// </summary>
        private const string WebServiceName = "RenlerioCustomer";

        public MSNavCustomerProxy(
            NavContext navContext, 
            NetworkCredential credentialOverride = null) : 
            base(navContext, credentialOverride, WebServiceName, null)
        {
        }

        protected override string ClientTypeName
        {
            // Name of the generated client class inside the compiled proxy assembly.
            get { return "RenlerioCustomer_PortClient"; }
        }

        protected override string MSNavServiceName
        {
            get { return WebServiceName; }
        }

        protected override MSNavObjectType ObjectType
        {
            get { return MSNavObjectType.Codeunit; }
        }

        public override MSNavEntityType EntityType
        {
            get { return MSNavEntityType.Customer; }
        }
        //-------------------------------------------------------------------------------
        private object createFilter(MSNavEntityFilter filter)
        {
            // The filter type is looked up by a fixed name; Assembly.GetType returns null when the
            // name is absent, and Activator.CreateInstance then throws ArgumentNullException.
            Type filterType = DynamicProxyAssembly.GetType("RenlerioCustomer_Filter");
            var filterInstance = Activator.CreateInstance(filterType);

            // Enum.Parse is case-sensitive and throws ArgumentException when FieldName is not a
            // member of RenlerioCustomer_Fields, so a FieldName of "No" works only if that enum
            // has a member spelled exactly No.
            filterType.GetProperty("Field").SetValue(filterInstance, Enum.Parse(DynamicProxyAssembly.GetType("RenlerioCustomer_Fields"), filter.FieldName),   null);
            filterType.GetProperty("Criteria").SetValue(filterInstance, filter.Criteria, null);
            return filterInstance;
        }
        protected override void OnBeforeCodeCompilation(
            object sender,
            BeforeCodeCompilationEventArgs e)
        {
            // Asks the base helper for a GetCustomer member on the generated client that goes to
            // the Read operation, takes a string named No and returns a DynamicProxyObject;
            // GetEntity calls it by that name.
            AddMethodWrapper(
                    e.CodeCompileUnit,
                    "GetCustomer",
                    "Read",
                    typeof(DynamicProxyObject),
                    new[] { new CodeParameterDeclarationExpression(typeof(string),"No") });
            // Declares a public ReadMultiple(object[] filters, string bookmarkKey, int setSize) on
            // the generated client, so code outside the compiled assembly can pass filters without
            // naming their concrete type.
            CodeMemberMethod codeMemberMethodReadMultiple = new CodeMemberMethod();
            codeMemberMethodReadMultiple.Name = "ReadMultiple";
            codeMemberMethodReadMultiple.ReturnType = new CodeTypeReference(typeof(DynamicProxyObject[]));
            codeMemberMethodReadMultiple.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object[]), "filters"));
            codeMemberMethodReadMultiple.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "bookmarkKey"));
            codeMemberMethodReadMultiple.Parameters.Add(new CodeParameterDeclarationExpression(typeof(int), "setSize"));
            // The snippet casts every element to RenlerioCustomer_Filter and forwards to the typed
            // ReadMultiple overload; an element of any other type fails the cast with
            // InvalidCastException when the method runs.
            codeMemberMethodReadMultiple.Statements.Add(new CodeSnippetExpression(@"var dynamicFilters =  System.Array.ConvertAll(filters, e => (RenlerioCustomer_Filter) e);
return ReadMultiple(dynamicFilters, bookmarkKey, setSize);"));
            codeMemberMethodReadMultiple.Attributes = MemberAttributes.Public;
            // The base handler is called only after both members are added, so it sees the compile
            // unit with them in place.
            AddMethod(e.CodeCompileUnit, codeMemberMethodReadMultiple);
            //--------------------------------------------------------------------------------


            base.OnBeforeCodeCompilation(sender, e);
        }


        public override MSNavParentEntity GetEntity(string entityId)
        {
            // ExecuteWithHeader runs the lambda against the generated client; a null result means
            // no record came back and is passed on to the caller as null.
            DynamicProxyObject dynObject = ExecuteWithHeader(proxy => proxy.GetCustomer(entityId));
            if (dynObject == null)
            {
                return null;
            }
            // The response is converted as a Customer parent entity; the null third argument is
            // passed through unchanged.
            var entity = CreateNavObjectFromResponse(
                    dynObject,
                    MSNavEntityType.Customer, null);

            return entity;
        }
        //-------------------------------------------------------------------------------
        public override IList<MSNavEntity> ReadMultiple(
            IList<MSNavEntityFilter> filters, 
            string bookmarkKey, 
            int setSize)
        {
            // Select is lazy, so createFilter runs only when ToArray is evaluated inside the
            // lambda; an empty filter list yields an empty array.
            IEnumerable<object> dynamicFilters = filters.Select(filter => createFilter(filter));
            DynamicProxyObject[] dynObjects = ExecuteWithHeader(
            proxy => proxy.ReadMultiple(dynamicFilters.ToArray(), bookmarkKey, setSize));
            var entities =
                 new List<MSNavEntity>(dynObjects.Count());
            foreach (var dynObject in dynObjects)
            {
                // Each record gets a fresh entity of this proxy's EntityType before its fields are
                // copied over.
                var entity = CreateEntityInstance();
                PopulateNavEntityFromDynamicObject(entity, dynObject);
                entities.Add(entity);
            }
            return entities;
        }
    }
}
