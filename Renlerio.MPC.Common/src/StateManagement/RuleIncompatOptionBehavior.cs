using System.Xml.Serialization;

namespace Renlerio.MPC.Common.StateManagement
{
    /// <summary>
    /// The XmlEnum name keeps the space, so XML holds "Cat Default" and not the member name.
    /// </summary>
    public enum RuleIncompatOptionBehavior
    {
        NoValue = -1, // no behavior given: the category's own behavior applies
        [XmlEnum("Cat Default")]
        CatDefault = 0,
        Hide = 1,
        Disable = 2,
        Allow = 3
    }
}
