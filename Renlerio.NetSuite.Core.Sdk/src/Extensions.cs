/*
 * Adds an extension on Type that returns its NsPropType, reporting the proxy RecordRef type as
 * RecordRef where the base lookup classifies it as Enum.
 */
using Renlerio.NetSuite.Core;
using Renlerio.NetSuite.Core.Sdk.Svc.Proxy;
using System;

namespace Renlerio.NetSuite.Core.Sdk
{
    public static class Extensions
    {
        public static NsPropType GetConvertedNsPropType(this Type type)
        {
            var nsPropType = type.GetNsPropType();

            if (nsPropType == NsPropType.Enum && type == typeof(RecordRef)) nsPropType = NsPropType.RecordRef;

            return nsPropType;
        }
    }
}
