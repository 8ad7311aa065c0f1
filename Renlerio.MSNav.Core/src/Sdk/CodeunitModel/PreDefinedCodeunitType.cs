/*
 * Kinds of codeunit a proxy can report; zero is Unknown, the enum default.
 */
namespace Renlerio.MSNav.Core.Sdk.CodeunitModel
{
    public enum PreDefinedCodeunitType
    {
        Unknown = 0,
        AfterSave = 1
    }
}
