/*
 * Class-level attribute carrying an optional name; the parameterless constructor leaves Name null.
 */
using System;

namespace Renlerio.Imaging.Lib.Core.Serialization
{
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class NameAttribute : Attribute
  {
    public NameAttribute()
    {
    }

    public NameAttribute(string name)
    {
      Name = name;
    }

    public string Name { get; }
  }
}
