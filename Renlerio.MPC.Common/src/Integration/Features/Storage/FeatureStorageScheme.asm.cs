/*
 * Storage feature contracts: a reader that returns a load operation for a PlatformKey and a writer
 * that returns a save operation for one entry. Both are built on a base that reports whether it
 * handles a named storage scheme. The two enums are the type arguments of that base's channels.
 */
using Renlerio.Common.AbstractDataTypes.DynamicInterfacing;
using Renlerio.MPC.Common.Integration.Features;

namespace Renlerio.MPC.Common.Integration.Features.Storage
{
    public enum StorageFeatureNeeds
    {
        ConfigSerializer
    }

    public enum StorageFeatureCapabilities
    {
        SeparateConfigurationStorage,
    }
    
    public interface IConfigurationStorageReader<TRead> : IStorageFeatureInterfacing
    {
        ILoadOperation<TRead> LoadConfiguration( PlatformKey configKey );
    }
    /// <summary>
    /// Because TWrite is declared in, a writer of a base entry type can stand where a writer of a
    /// derived type is expected.
    /// </summary>
    public interface IConfigurationEntryStorageWriter<in TWrite> : IStorageFeatureInterfacing
    {
        ISaveOperation SaveConfigurationEntry( TWrite configurationEntry );
    }

    public interface IStorageFeatureInterfacing : IFeatureImplementation, IInboundChannel<StorageFeatureNeeds>, IOutboundChannel<StorageFeatureCapabilities>
    {
        bool SupportsStorageScheme( string storageScheme );
    }
}
