namespace Renlerio.Core.Mpc.DataAccess.Identifiers
{
    /// <summary>
    /// Template reference
    /// </summary>
    public interface ITemplateIdentifier : IPublishSetIdentifier
    {
        /// <summary>
        /// ControlName
        /// </summary>
        string ControlName { get; }

        /// <summary>
        /// ControlPath
        /// </summary>
        string ControlPath { get; }
    }
}
