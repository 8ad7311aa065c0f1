/*
 * Sealed UIPropDefn subclass that adds no members beyond its constructor.
 */
namespace Renlerio.MPC.Common.UI
{
    public sealed class UIDateTimePropDefn : UIPropDefn
    {
        #region Constructors

        /// <summary>
        /// Internal, so only code in this assembly can create instances.
        /// </summary>
        internal UIDateTimePropDefn(UIDefn uiDefn, UserProperty prop)
            : base(uiDefn, prop)
        {

        }

        #endregion
    }

}
