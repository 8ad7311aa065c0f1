/*
 * Grades a validation result as Info (0), Warning (1) or Error (2).
 */
namespace Renlerio.MPC.Common.Integration.PropertyMappings.DataValidation.Results
{
    public enum ValidationResultType
    {
        Info,
        Warning,
        Error
    }
}
