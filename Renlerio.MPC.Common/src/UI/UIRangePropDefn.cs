/*
 * Sealed UIPropDefn subclass whose only member is a pass-through constructor.
 */
namespace Renlerio.MPC.Common.UI
{
    public sealed class UIRangePropDefn : UIPropDefn
    {
        #region Constructors

        /// <summary>
        /// Callable only from within this assembly.
        /// </summary>
        internal UIRangePropDefn(UIDefn uiDefn, UserProperty prop)
            : base(uiDefn, prop)
        {

        }

        #endregion
    }

}
