/*
 * Flags that steer reading and writing configuration XML, plus the interface that writes an object
 * to XML under those flags.
 */
using System;

namespace Renlerio.MPC.Common.Sdk.ConfigModel.IO
{
    public interface IConfigurationReadWrite
    {
        string ToXml(WriteConfigurationFlags flags);
    }

    [Flags]
    public enum ReadConfigurationFlags
    {
        None = 0,
        ForRuntime = 1 << 0,
        IgnoreRuntimeOptionData = 1 << 1,
        ReadConfigHeaderInfoOnly = 1 << 2
    }

    [Flags]
    public enum WriteConfigurationFlags
    {
        None = 0,
        AllowEmpty = 1 << 0,
        FullConfigurationDocument = 1 << 1,
        GenerateRids = 1 << 2,
        FormatXml = 1 << 3,
        ExcludeRids = 1 << 4,
        /// <summary>
        /// 96 is 32 | 64: an unnamed bit 5 plus PreserveNewState, so setting CleanXml also sets the
        /// PreserveNewState bit.
        /// </summary>
        CleanXml = 96,
        PreserveNewState = 1 << 6,
        DoNotIncrementRevision = 1 << 7,
        ExcludeRuntimeOnlyProps = 1 << 8,
        PreserveLockState = 1 << 9,
        AllowTables = 1 << 10,
        /// <summary>
        /// GenerateRids | PreserveLockState, which is 4 | 512 = 516.
        /// </summary>
        Snapshot = GenerateRids | PreserveLockState
    }
}
