using Renlerio.Core.Mpc.DataAccess.Identifiers;

namespace Renlerio.Core.Mpc.DataAccess
{
    /// <summary>
    /// DB statement
    /// </summary>
    public interface IStatement
    {
        /// <summary>
        /// Convert to a string.
        /// </summary>
        /// <returns></returns>
        string Build();
    }
}
