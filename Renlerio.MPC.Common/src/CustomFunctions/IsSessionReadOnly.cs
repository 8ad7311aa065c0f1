/*
 * Reports whether the session is read-only: true when the user's access level is ReadOnly or when
 * the engine's publish set requires publishing. With no user state it returns the calc error
 * NotAvailable.
 */
using Renlerio.Common.Security;
using Renlerio.MPC.Common.StateManagement;
using FarPoint.CalcEngine;


namespace Renlerio.MPC.Common.CustomFunctions
{
    /// <summary>
    /// UserAccess LEVEL_READONLY
    /// </summary>
    internal sealed class IsSessionReadOnly : CustomFunctionBase
    {
        public override int MinArgs { get { return 0; } }
        public override int MaxArgs { get { return 0; } }
        public override string Name { get { return "IsSessionReadOnly"; } }

        public override object Evaluate(object[] args)
        {
            var us = UserState.Get(false);
            if (us == null)
                return CalcError.NotAvailable;
            return us.UserAccess.Level == AccessLevel.ReadOnly || Fps.Engine.PublishSetInfo.PublishRequired;
        }
    }
}
