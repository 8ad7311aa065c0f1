using System;

namespace Renlerio.Imaging.Lib.Core
{
    /// <summary>
    /// Provides support for an "advanced programming" technique that can be used in certain read-only situations.
    /// </summary>
    /// <remarks>
    /// Normally, setting the value of a property is done by calling the SetValue method declared by the DependencyObject 
    /// class. That method enforces an extra level of security by requiring that any property that is considered read-only does not 
    /// expose a write capability. However, DependencyProperty.RegisterReadOnly can still be used to register a property as read-only. 
    /// In that case, the DependencyObject does not declare a explicit SetValue usable by the calling code. The calling code must use 
    /// instead the SetValue method declared by the DependencyPropertyKey returned from DependencyProperty.RegisterReadOnly.
    /// </remarks>
    [Serializable]
    public sealed class ImagingPropertyKey
    {
        #region Constructors

        /// <summary>
        /// <see cref="ImagingPropertyKey"/> constructor to create a property key for the specified imaging property
        /// </summary>
        /// <param name="property"><see cref="ImagingProperty"/> to create a property key for</param>
        internal ImagingPropertyKey(ImagingProperty property)
        {
            // Only this assembly can create keys, so only code holding a key can write a read-only
            // property without the read-only check.
            Property = property;
        }

        #endregion
        /// <summary>
        /// Gets the read-only ImagingProperty
        /// </summary>
        public ImagingProperty Property { get; }
    }
}
