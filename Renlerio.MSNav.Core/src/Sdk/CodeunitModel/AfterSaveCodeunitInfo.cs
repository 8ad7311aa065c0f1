namespace Renlerio.MSNav.Core.Sdk.CodeunitModel
{
    /// <summary>
    /// Represents the predefined configuration of a codeunit for after save
    /// </summary>
    public sealed class AfterSaveCodeunitInfo : PreDefinedCodeunitInfoBase
    {
        /// <summary>
        /// Fixes the type to AfterSave; this class holds no other configuration.
        /// </summary>
        public AfterSaveCodeunitInfo() : base(PreDefinedCodeunitType.AfterSave) { }
    }
}
