using System.Collections.Generic;
using Renlerio.MPC.Common.Integration.MSNav;

namespace Renlerio.MSNav.Core.Sdk.EntityModel
{
    /// <summary>
    /// Represents entities that act as parent to other entities.
    /// </summary>
    public class MSNavParentEntity : MSNavEntity
    {
        /// <summary>
        /// The detail list starts empty rather than null.
        /// </summary>
        public MSNavParentEntity(MSNavEntityType entityType) : base(entityType)
        {
            Details = new List<MSNavEntity>();
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a parent instance.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is parent; otherwise, <c>false</c> (for a detail entity).
        /// </value>
        public override bool IsParent
        {
            get { return true; }
        }

        /// <summary>
        /// This hides the base property and returns the same value, so it gives no different result
        /// whichever static type it is read through.
        /// </summary>
        public new MSNavEntityType EntityType
        {
            get
            {
                return base.EntityType;
            }
        }

        /// <summary>
        /// Gets or sets the details (child) entities.
        /// </summary>
        /// <value>The details (child) entities.</value>
        public IList<MSNavEntity> Details { get; set; }
    }
}
