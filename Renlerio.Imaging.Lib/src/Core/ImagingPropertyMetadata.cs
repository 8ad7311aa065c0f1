using System;

namespace Renlerio.Imaging.Lib.Core
{
    /// <summary>
    /// Contains additional information about how a dependency property behaves beyond the generic capabilities of a dependency property.
    /// </summary>
    [Serializable]
    public sealed class ImagingPropertyMetadata
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImagingPropertyMetadata"/> class. 
        /// </summary>
        /// <param name="flags">
        /// The flags to set in the <see cref="ImagingPropertyMetadata"/>.
        /// </param>
        /// <param name="propertyChangedCallback">
        /// Callback that is invoked whenever the effective value of this property changes.
        /// </param>
        public ImagingPropertyMetadata(ImagingPropertyMetadataFlags flags, PropertyChangedCallback propertyChangedCallback)
        {
            // Both values are fixed after construction; the callback may stay null and callers
            // must allow for that.
            Flags = flags;
            PropertyChangedCallback = propertyChangedCallback;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImagingPropertyMetadata"/> class. 
        /// </summary>
        /// <param name="flags">
        /// The flags to set in the <see cref="ImagingPropertyMetadata"/>.
        /// </param>
        public ImagingPropertyMetadata(ImagingPropertyMetadataFlags flags)
            : this(flags, null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImagingPropertyMetadata"/> class. 
        /// </summary>
        /// <param name="propertyChangedCallback">
        /// Callback that is invoked whenever the effective value of this property changes.
        /// </param>
        public ImagingPropertyMetadata(PropertyChangedCallback propertyChangedCallback)
            : this(ImagingPropertyMetadataFlags.None, propertyChangedCallback)
        { }

        /// <summary>
        /// Gets the metadata options for this property.
        /// </summary>
        public ImagingPropertyMetadataFlags Flags { get; }

        /// <summary>
        /// Gets a callback that is invoked whenever the effective value of this property changes. This value may be null.
        /// </summary>
        public PropertyChangedCallback PropertyChangedCallback { get; }
    }
}
