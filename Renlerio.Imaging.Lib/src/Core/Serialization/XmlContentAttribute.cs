/*
 * Marker attribute with no members that may be applied repeatedly to properties, fields,
 * parameters and return values.
 */
using System;

namespace Renlerio.Imaging.Lib.Core.Serialization
{
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = true)]
  public class XmlContentAttribute : Attribute
  {
  }
}
