using System;

namespace Renlerio.MPC.Common.Documents
{
    /// <summary>
    /// Provides flags indicating what to include or exclude from export.
    /// </summary>
    [Flags]
    public enum ConfigurationOptions
    {
        /// <summary>
        /// None flag.
        /// </summary>
        None = 0,
        /// <summary>
        /// Indicates that x:Rid attributes are to be added to the XML text.
        /// </summary>
        GenerateRids = 1,
        /// <summary>
        /// Indicates that the xml text should be formatted.
        /// </summary>
        FormatXml = 2,
        /// <summary>
        /// Indicates that x:Rid attributes are not to be exported or preserved, similar for inline IDs. 
        /// If you export a configuration with this flag, you won't be able to synchronize it back into 
        /// a live configuration. Write it to disk or connect it to another store. (TrackChanges will not
        /// see the configuration changes.)
        /// </summary>
        ExcludeRids = 4,
        /// <summary>
        /// This is a filtering flag, not setting flag. When specified with parent category set (no props), it indicates that all descendant categories and all props therein will be
        /// exported. Props in direct parent category lineage will not be exported. (NA module will export props for other reasons such as BOM ids or lineage.)
        /// </summary>
        ExcludeDirectParentConfigLineage = 8,
        /// <summary>
        /// 48 is 32 plus 16, so it turns on PreserveNewState as well as bit 16, which has no name
        /// of its own here; HasFlag(PreserveNewState) is true for CleanXml.
        /// </summary>
        CleanXml = 48,
        /// <summary>
        /// This invokes exported XML to maintain "New" status in Titan.Core schema. This is complementary to
        /// the <see cref="ExcludeRids"/>. New selections hanldling is typically <b>excluded</b> when 
        /// <see cref="ExcludeRids"/> is enabled. The default handling results in isloated x:RId references
        /// going outside the configuration.
        /// </summary>
        PreserveNewState = 32,
        /// <summary>
        /// This excludes props flagged as RuntimeOnly in expork.
        /// </summary>
        ExcludeRuntimeOnlyProps = 64,
        /// <summary>
        /// Indicates that <see cref="Option.SelectableState.Locked"/> option state should be preserved in export.
        /// The attribute which is normally excluded. State is rehydrated when importing.
        /// </summary>
        PreserveLockState = 128,

        /// <summary>Excludes the Property Mappings for the Selected Options</summary>
        ExcludePropertyMappings = 256,

        /// <summary>
        /// Applies all pending option locks into their permenant locked state in the exported configuration.
        /// This flag cannot be passed with the <see cref="PreserveLockState"/> flag. If pending locks are
        /// applied during an export <b>without</b> saving changes back into the live configuration, pending
        /// locks will remain pending in the in-memory configuration. Any exports with <see cref="PreserveLockState"/>
        /// will not consider pending locks (and so neither will automatic synchronization upon bookmarking).
        /// </summary>
        CompletePendingLock = 512,

        /// <summary>
        /// Writes the XML as a save does: pending locks are completed, so a locked line reads islocked="1".
        /// </summary>
        ReturnLockIdAsX1 = CompletePendingLock,

        /// <summary>
        /// A configuration snapshot that can be restored later (for comparison, for example).
        /// </summary>
        Snapshot = GenerateRids | PreserveLockState | ExcludePropertyMappings, 
    }
}
