/*
 * Two enums: the outcome of a transform, and the kind of list transform.
 */
namespace Renlerio.MPC.Common.Integration.DataSource
{
    public enum TransformStatus
    {
        Successful,
        Cancelled,
        Error
    }

    public enum ListTransformType
    {
        RuntimeList,
        RuntimeCategory,
        JavaScript
    }
}
