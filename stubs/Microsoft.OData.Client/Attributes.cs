// Stands for Microsoft.OData.Client (the OData v4 client library): attributes and enums the
// generated client code and its callers use.
using System;

namespace Microsoft.OData.Client
{
    /// <summary>
    /// The key properties of an entity type, in key order.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class KeyAttribute : Attribute
    {
        public KeyAttribute(params string[] keyNames)
        {
            KeyNames = keyNames;
        }

        public string[] KeyNames { get; }
    }

    /// <summary>
    /// The entity set new objects of the type are added to by a DataServiceCollection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class EntitySetAttribute : Attribute
    {
        public EntitySetAttribute(string entitySet)
        {
            EntitySet = entitySet;
        }

        public string EntitySet { get; }
    }

    public abstract class BaseEntityType
    {
    }

    public enum ODataProtocolVersion
    {
        V4,
        V401
    }

    [Flags]
    public enum EntityStates
    {
        Detached = 1,
        Unchanged = 2,
        Added = 4,
        Deleted = 8,
        Modified = 16
    }

    [Flags]
    public enum SaveChangesOptions
    {
        None = 0,
        BatchWithSingleChangeset = 1,
        ContinueOnError = 2,
        ReplaceOnUpdate = 4,
        PostOnlySetProperties = 8,
        BatchWithIndependentOperations = 16,
        UseRelativeUri = 32,
        UseJsonBatch = 64
    }

    public enum MergeOption
    {
        AppendOnly,
        OverwriteChanges,
        PreserveChanges,
        NoTracking
    }

    public enum TrackingMode
    {
        None = 0,
        AutoChangeTracking = 1
    }
}
