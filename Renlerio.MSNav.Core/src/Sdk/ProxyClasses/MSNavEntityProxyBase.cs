/*
 * Base for NAV entity proxies that wrap a run-time generated web service client. It records the
 * parent entity type name and an optional child (detail) type name and lists both in
 * ConfigurableTypes. Type lookups go through DynamicProxyAssembly: GetEntityType picks the parent
 * or child name, GetDefaultEntityInstance instantiates the chosen type, and CreateFilter builds a
 * filter from the types named after MSNavServiceName. The read, create, update and delete members
 * throw NotImplementedException here, so each derived proxy overrides only those its service
 * supports.
 */
using System;
using System.Collections.Generic;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;
using Renlerio.MSNav.Core.Sdk.EntityModel;
using Renlerio.MSNav.Core.Sdk.ProxyInterfaces;
using System.Net;
using Renlerio.MPC.Common.Integration.MSNav;
using System.CodeDom;

namespace Renlerio.MSNav.Core.Sdk.ProxyClasses
{
    public abstract class MSNavEntityProxyBase<TProxyInterface> :
        MSNavProxyBase<TProxyInterface>,
        IMSNavEntityProxy
        where TProxyInterface : IServiceModelClient
    {
        //---------------------------------------------------------------------------------
        protected MSNavEntityProxyBase(
            NavContext navContext,
            NetworkCredential credentialOverride,
            string parentEntityTypeName,
            string childEntityTypeName)
            : base(navContext, credentialOverride)
        {
            ParentEntityTypeName = parentEntityTypeName;
            ChildEntityTypeName = childEntityTypeName;

            // ConfigurableTypes holds the parent name first; the child name is added only when one
            // was given, so a proxy without detail lines lists a single type.
            ConfigurableTypes = new List<string>() { parentEntityTypeName };

            if (childEntityTypeName != null)
            {
                ConfigurableTypes.Add(childEntityTypeName);
            }
        }
        //---------------------------------------------------------------------------------
        protected string ParentEntityTypeName { get; private set; }
        protected string ChildEntityTypeName { get; private set; }

        /// <summary>
        /// Derived proxies report which entity kind they serve; CreateEntityInstance and
        /// GetDefaultEntityInstance stamp it on the entities they create.
        /// </summary>
        public abstract MPC.Common.Integration.MSNav.MSNavEntityType EntityType { get; }
        //---------------------------------------------------------------------------------
        protected MSNavEntity CreateEntityInstance()
        {
            return new MSNavEntity(this.EntityType);
        }
        //---------------------------------------------------------------------------------
        public virtual MSNavParentEntity GetEntity(string entityId)
        {
            // Derived proxies that can fetch a single record override this; the base has no lookup
            // of its own.
            throw new NotImplementedException();
        }
        //---------------------------------------------------------------------------------
        protected virtual object CreateFilter(MSNavEntityFilter filter)
        {
            // Type names follow the service name: a MSNavServiceName of
            // RenlerioGenProdPostingGroup gives RenlerioGenProdPostingGroup_Filter and
            // RenlerioGenProdPostingGroup_Fields. If the type is absent, GetType returns null and
            // Activator.CreateInstance throws ArgumentNullException.
            Type filterType = DynamicProxyAssembly.GetType(MSNavServiceName + "_Filter");
            var filterInstance = Activator.CreateInstance(filterType);

            // FieldName must match a member of the _Fields enum exactly or Enum.Parse throws
            // ArgumentException; Criteria is copied as given.
            filterType.GetProperty("Field").SetValue(filterInstance, Enum.Parse(DynamicProxyAssembly.GetType(MSNavServiceName + "_Fields"), filter.FieldName), null);
            filterType.GetProperty("Criteria").SetValue(filterInstance, filter.Criteria, null);
            return filterInstance;
        }
        //---------------------------------------------------------------------------------
        public virtual MSNavParentEntity GetDefaultEntityInstance(EntityTypeHierarchy hierarchy)
        {
            // Creates a blank record of the generated parent or detail type; the cast throws
            // InvalidCastException if that type does not derive from DynamicProxyObject.
            DynamicProxyObject dynamicEntity =
                (DynamicProxyObject)Activator.CreateInstance(GetEntityType(hierarchy));

            // The blank record is converted the same way a service response is, giving an entity
            // that carries the generated type's default values.
            return CreateNavObjectFromResponse(dynamicEntity, EntityType, null);

        }
        //---------------------------------------------------------------------------------
        public virtual MSNavParentEntity UpdateEntity(MSNavParentEntity entity)
        {
            throw new NotImplementedException();        
        }
        //---------------------------------------------------------------------------------
        public virtual bool DeleteEntity(MSNavEntity entity)
        {
            throw new NotImplementedException();
        }
        //---------------------------------------------------------------------------------
        public virtual bool DeleteDetailEntity(MSNavEntity detailEntity)
        {
            throw new NotImplementedException();
        }
        //---------------------------------------------------------------------------------
        public virtual void CreateMultiple(IList<MSNavEntity> entities)
        {
           throw new NotImplementedException();
        }
        //---------------------------------------------------------------------------------
        public virtual MSNavEntity Create(MSNavEntity entity)
        {
            throw new NotImplementedException();
        }
        //---------------------------------------------------------------------------------
        //---------------------------------------------------------------------------------
        public virtual IList<MSNavEntity> ReadMultiple(IList<MSNavEntityFilter> filters, string bookmarkKey, int setSize)
        {
            throw new NotImplementedException();
        }
        //---------------------------------------------------------------------------------
        public virtual void UpdateMultiple(IList<MSNavEntity> entities)
        {
            throw new NotImplementedException();
        }
        //---------------------------------------------------------------------------------
        //---------------------------------------------------------------------------------
        public virtual Type GetEntityType(EntityTypeHierarchy hierarchy)
        {
            string typeName;

            // Only Detail needs the child name; any other hierarchy value resolves to the parent
            // type.
            if (hierarchy == EntityTypeHierarchy.Detail)
            {
                if (string.IsNullOrEmpty(ChildEntityTypeName))
                {
                    // Proxies built with a null or empty child name cannot produce detail types,
                    // so the request is rejected before any assembly lookup.
                    throw new ArgumentException("The type does not support child entities", "hierarchy");
                }
                typeName = ChildEntityTypeName;
            }
            else 
            {
                typeName = ParentEntityTypeName;
            }

            // Assembly.GetType returns null rather than throwing when the compiled assembly has no
            // type of that name.
            return DynamicProxyAssembly.GetType(typeName);
        }
    }
}
