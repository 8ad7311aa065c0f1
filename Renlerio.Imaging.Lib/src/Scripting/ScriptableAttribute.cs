/*
 * Marker attribute without data, applicable to methods, properties and fields.
 */
using System;

namespace Renlerio.Imaging.Lib.Scripting
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ScriptableAttribute : Attribute
    {
        public ScriptableAttribute() { }
    }
}
