namespace Renlerio.MSNav.Core.Sdk.CodeunitModel
{
    /// <summary>
    /// Base class that represents the specific configuration of a codeunit
    /// </summary>
    public abstract class PreDefinedCodeunitInfoBase
    {
        /// <summary>
        /// Set once by the constructor of a derived class and read-only from outside.
        /// </summary>
        public PreDefinedCodeunitType Type { get; private set; }

        protected PreDefinedCodeunitInfoBase(PreDefinedCodeunitType type)
        {
            Type = type;
        }
    }
}
