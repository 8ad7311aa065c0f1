namespace Renlerio.MSAx.Core
{
    public enum ConfigType
    {
        Default,
        BomRoute,
        ConfigId,
        Item,
        NoConfigId,
        NoConfigIdBomRoute,
        UseExistingHeader,
        CreateVariant,
        CreateVariantOnlyConfigId,
        CreateVariantOnlyDefault
    }

    public enum ValidationResult
    {
        Validate,
        SkipValidation,
        NotFound
    }

    public enum CreateBomsResult
    {
        Success,
        Failure,
        Skipped
    }

    /// <summary>
    /// The numeric values are explicit and must stay fixed wherever they are stored or exchanged.
    /// </summary>
    public enum AxItemType
    {
        Option = 0,
        Assembly = 1,
        Material = 2
    }

    /// <summary>
    /// Diagnostics levels for Log.WriteDiagIf: an entry is written when the configured
    /// diagnostics level (0 to 3) is at least the level named.
    /// </summary>
    public static class LogLevel
    {
        public const int Error = 1;
        public const int Normal = 1;
        public const int Detail = 2;
        public const int Verbose = 3;
    }

    public enum DebugLevel
    {
        Light = 1,
        Medium = 2
    }
}
