namespace Renlerio.MPC.Common
{
    public enum TrackedChangeType : byte
    {
        /// <summary>
        /// Backed by a byte; the values start at zero.
        /// </summary>
        Add = 0,
        Remove,
        Update,
        Property = Update, // a property value changed
    }
}
