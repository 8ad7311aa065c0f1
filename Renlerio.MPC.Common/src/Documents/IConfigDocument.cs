namespace Renlerio.MPC.Common.Documents
{
    /// <summary>
    /// Turns the configuration in memory into XML.
    /// </summary>
    public interface IConfigDocument
    {
        /// <summary>
        /// Exports the configuration to XML.
        /// </summary>
        /// <param name="options">Indicates what to exclude or include in the exported XML.</param>
        /// <returns>A basic (not formatted) whole document of XML from the in-memory configuration.</returns>
        string GetXml(ConfigurationOptions options);
    }
}
