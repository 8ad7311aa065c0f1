namespace Renlerio.MPC.Common
{
    /// <summary>
    /// What a function that built a reference tells the functions it is passed to, e.g.
    /// ExternalCalcReferenceInfo: the parent sheet's SalesCode row of a ParentReference.
    /// </summary>
    public interface ICalcReferenceInfo
    {
    }
}
