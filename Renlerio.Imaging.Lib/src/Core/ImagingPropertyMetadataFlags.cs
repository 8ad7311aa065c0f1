/*
 * Bit flags for property metadata, each a distinct power of two so they combine with OR.
 */
using System;

namespace Renlerio.Imaging.Lib.Core
{
    [Flags]
    public enum ImagingPropertyMetadataFlags
    {
        None = 0,
        AffectsMeasure = 1 << 0,
        AffectsArrange = 1 << 1,
        AffectsRender = 1 << 2,
        SerializationScriptSupportDisabled = 1 << 3,

        /// <summary>
        /// Sets all three affect bits, value 7.
        /// </summary>
        AffectsMeasureArrangeRender = AffectsMeasure | AffectsArrange | AffectsRender,
    }
}
