/*
 * Lists general product posting groups from a NAV codeunit service through a client generated at
 * run time. Before compilation it adds a public ReadMultiple to that client that accepts untyped
 * filters and casts them to the generated filter type. The overriding ReadMultiple builds those
 * filters with the base CreateFilter, calls the generated method through ExecuteWithHeader and
 * converts each returned record into an MSNavEntity. No child type name is passed to the base, so
 * asking for the Detail hierarchy throws ArgumentException.
 */
using Renlerio.MPC.Common.Integration.MSNav;
using System.Collections.Generic;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;
using Renlerio.MSNav.Core.Sdk.EntityModel;
using Renlerio.MSNav.Core.Sdk.ProxyInterfaces;
using System.Linq;
using System.CodeDom;
using System.Net;

namespace Renlerio.MSNav.Core.Sdk.ProxyClasses
{
    internal class MSNavGenProdPostingGroupProxy : 
        MSNavEntityProxyBase<IReadOnlyListServiceClient>
    {
        private const string WebServiceName = "RenlerioGenProdPostingGroup";

        /// <summary>
        /// The null child type name means this proxy registers only the parent type in
        /// ConfigurableTypes.
        /// </summary>
        public MSNavGenProdPostingGroupProxy(
            NavContext navContext, 
            NetworkCredential credentialOverride = null) : 
            base(navContext, credentialOverride, WebServiceName, null)
        {
        }

        protected override string ClientTypeName
        {
            get { return "RenlerioGenProdPostingGroup_PortClient"; }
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
            get { return MSNavEntityType.GenProdPostingGroup; }
        }
        //--------------------------------------------------------------------------------------------------------

        protected override void OnBeforeCodeCompilation(
            object sender,
            BeforeCodeCompilationEventArgs e)
        {
            // The generated signature ReadMultiple(object[] filters, string bookmarkKey, int
            // setSize) matches the call made through the client in ReadMultiple below.
            CodeMemberMethod codeMemberMethodReadMultiple = new CodeMemberMethod();
            codeMemberMethodReadMultiple.Name = "ReadMultiple";
            codeMemberMethodReadMultiple.ReturnType = new CodeTypeReference(typeof(DynamicProxyObject[]));
            codeMemberMethodReadMultiple.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object[]), "filters"));
            codeMemberMethodReadMultiple.Parameters.Add(new CodeParameterDeclarationExpression(typeof(string), "bookmarkKey"));
            codeMemberMethodReadMultiple.Parameters.Add(new CodeParameterDeclarationExpression(typeof(int), "setSize"));
            // The snippet casts every element to RenlerioGenProdPostingGroup_Filter and forwards
            // to the typed overload; an element of another type throws InvalidCastException when
            // the method runs.
            codeMemberMethodReadMultiple.Statements.Add(new CodeSnippetExpression(@"var dynamicFilters =  System.Array.ConvertAll(filters, e => (RenlerioGenProdPostingGroup_Filter) e);
return ReadMultiple(dynamicFilters, bookmarkKey, setSize);"));
            codeMemberMethodReadMultiple.Attributes = MemberAttributes.Public;
            // The member is added before the base handler runs, so the base sees the compile unit
            // with it.
            AddMethod(e.CodeCompileUnit, codeMemberMethodReadMultiple);
            //--------------------------------------------------------------------------------
            base.OnBeforeCodeCompilation(sender, e);
        }
        //----------------------------------------------------------------------------------------------------------
        public override IList<MSNavEntity> ReadMultiple(
            IList<MSNavEntityFilter> filters, 
            string bookmarkKey, 
            int setSize)
        {
            // CreateFilter resolves RenlerioGenProdPostingGroup_Filter and _Fields from
            // MSNavServiceName; because Select is lazy, it runs only when ToArray is evaluated
            // inside the lambda.
            IEnumerable<object> dynamicFilters = filters.Select(filter => CreateFilter(filter));
            DynamicProxyObject[] dynObjects = ExecuteWithHeader(
            proxy => proxy.ReadMultiple(dynamicFilters.ToArray(), bookmarkKey, setSize));
            // The list is sized to the number of returned records, so no regrowth occurs while
            // filling it.
            var entities =
                 new List<MSNavEntity>(dynObjects.Count());
            foreach (var dynObject in dynObjects)
            {
                // Each record gets a fresh GenProdPostingGroup entity before its fields are copied
                // from the dynamic object.
                var entity = CreateEntityInstance();
                PopulateNavEntityFromDynamicObject(entity, dynObject);
                entities.Add(entity);
            }
            return entities;
        }
    }
}
