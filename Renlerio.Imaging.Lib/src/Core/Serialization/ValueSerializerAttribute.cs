/*
 * Names a value serializer either by Type or by type name. Each constructor sets only one of the
 * two properties and leaves the other null.
 */
using System;

namespace Renlerio.Imaging.Lib.Core.Serialization
{
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Interface)]
  public sealed class ValueSerializerAttribute : Attribute
  {
    public ValueSerializerAttribute(Type valueSerializerType)
    {
      ValueSerializerType = valueSerializerType;
    }

    public ValueSerializerAttribute(string valueSerializerTypeName)
    {
      ValueSerializerTypeName = valueSerializerTypeName;
    }

    public Type ValueSerializerType { get; }

    public string ValueSerializerTypeName { get; }
  }
}
