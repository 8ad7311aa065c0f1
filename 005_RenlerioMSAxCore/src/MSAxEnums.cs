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
}
