/*
 * Class-level attribute carrying an optional property name; the parameterless constructor leaves
 * Name null.
 */
using System;

namespace Renlerio.Imaging.Lib.Core.Serialization
{
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class ContentPropertyAttribute : Attribute
  {
    public ContentPropertyAttribute()
    {
    }

    public ContentPropertyAttribute(string name)
    {
      Name = name;
    }

    public string Name { get; }
  }
}
