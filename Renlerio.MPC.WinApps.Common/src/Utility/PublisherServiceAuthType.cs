/*
 * Two authentication modes, anonymous or basic, stored as int values.
 */
namespace Renlerio.MPC.WinApps.Common.Utility;

public enum PublisherServiceAuthType : int
{
    
    /// <summary>
    /// Zero, so an unset field of this type defaults to Anonymous.
    /// </summary>
    Anonymous = 0,
    
    Basic = 1,
}
