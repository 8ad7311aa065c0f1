namespace Renlerio.MPC.Common.DAL.Models
{
    /// <summary> CT_ListMaster.SourceType: where a list's rows come from. </summary>
    public enum ListSourceType
    {
        /// <summary> Rows produced at run time by the list's runtime-list formula (CT_ListMaster.Source). </summary>
        Runtime = 5
    }

    /// <summary> CT_ListMaster.RefreshType: when a list's rows are produced. </summary>
    public enum ListRefreshType
    {
        /// <summary> Each time the property (or category) drawing from the list is selected. </summary>
        OnSelect = 2
    }
}
