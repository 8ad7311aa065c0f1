
/*
 * Enums for how AX saves are batched and how line numbers are handled, plus a per-company settings
 * contract with create and approve flags, field-name mapping and default-value lookup.
 */
namespace Renlerio.MPC.Common.Integration.MSAx.Configuration
{
    public enum AxClientSaveBehavior
    {
        Default,
        BatchTogether,
        BatchSeparate,
        /// <summary>
        /// These aliases share values 0, 1 and 2 with the members above, so ToString may print
        /// either name.
        /// </summary>
        None = Default,
        BatchWithSingleChangeSet = BatchTogether,
        BatchWithIndependentOperations = BatchSeparate
    }

    public enum AxLineNumberBehavior
    {
        Rewrite,
        Preserve,
        PreserveByNestedConfig
    }

    public interface IAxCompanySettings
    {
        string CompanyName { get; }

        bool CreateProducts { get; }
        bool CreateBoms { get; }
        bool CreateRoutes { get; }
        bool ApproveBoms { get; }
        bool ApproveRoutes { get; }

        string GetMappedFieldName( MSAxMappableObjectType objectType, string originalField );
        string GetDefaultValue( MSAxConfigurableType objectType, string fieldName );
    }
}
