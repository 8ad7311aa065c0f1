/*
 * Assembly-level attribute, at most one per assembly, that holds a log source name set by its
 * constructor and read through SourceName.
 */
using System;

namespace Renlerio.Common.Utility
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public sealed class LogSourceNameAttribute : Attribute
    {
        public LogSourceNameAttribute(string sourceName)
        {
            SourceName = sourceName;
        }

        public string SourceName { get; private set; }
    }
}
