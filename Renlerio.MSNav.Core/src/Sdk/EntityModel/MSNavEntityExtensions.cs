using System.Linq;
using System.Reflection;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MSNav.Core.Sdk.DynamicProxyGeneration;

namespace Renlerio.MSNav.Core.Sdk.EntityModel
{
    /// <summary>
    /// Implements the extension methods for the <see cref="MSNavEntity"/> class and all related classes.
    /// </summary>
    internal static class MSNavEntityExtensions
    {
        /// <summary>
        /// A factory method to create a instance of <see cref="MSNavEntity"/> class from the
        /// code generated classes of that entities.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="dynamicObject">The dynamic object.</param>
        /// <param name="typeId">The type id.</param>
        /// <returns><see cref="MSNavEntity"/> built from the given dynamic object.</returns>
        internal static MSNavEntity FromDynamicObject(this MSNavEntity entity, DynamicProxyObject dynamicObject, MSNavEntityType typeId)
        {
            //// create the outer base instance first
            MSNavEntity baseInstance = new MSNavEntity(typeId);

            //// copy over the header level properties
            baseInstance.Key = dynamicObject.GetPropertyValue<string>("Key");

            //// get properties using reflection
            foreach (var prop in dynamicObject.GetType().GetProperties(BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Public))
            {
                // Every public instance property is copied, including Key, so Key is held both on
                // the entity and in the collection.
                string propertyName = prop.Name;
                object propertyValue = prop.GetValue(dynamicObject, null);
                // Copied values are marked Unchanged, so only later edits count as modifications.
                baseInstance.Properties.Add(new MSNavProperty(prop.PropertyType, propertyName, propertyValue, MSNavPropertyState.Unchanged));
            }

            return baseInstance;
        }
    }
}
