namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// How far an option grid's properties are locked, as sent to the client (0, the default, is
    /// left out of the response).
    /// </summary>
    public static class LockingState
    {
        public const int Unlocked = 0;
        public const int PartiallyLocked = 1;
        public const int FullyLocked = 2;
    }
}
