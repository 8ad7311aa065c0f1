/*
 * Base class for extensions hooked into load, save and import. Every hook does nothing by default:
 * cancel outputs are false, and the data and preferred-state hooks return null and the default
 * result. Subclasses override only what they need.
 */
using System.Xml.XPath;
using Renlerio.MPC.Common.StateManagement;

namespace Renlerio.MPC.Common.Integration;

public abstract class WebIntegratorExtensionBase
{
    public virtual void Begin()
    {
    }

    public virtual void End()
    {
    }

    public virtual void BeforeLoad(out bool cancel)
    {
        cancel = false;
    }

    public virtual void AfterLoad(bool isSuccessful, string xmlConfiguration)
    {
    }

    public virtual void BeforeSave(string xmlConfiguration, SaveContext saveContext, out bool cancel)
    {
        cancel = false;
    }

    public virtual ConfigExtensionDataBase GetExtensionData(XPathNavigator lineItem, SaveContext saveContext, out bool cancel)
    {
        cancel = false;
        return null;
    }

    public virtual void AfterSave(bool isSuccessful, string xmlConfiguration, SaveContext saveContext)
    {
    }

    public virtual PreferredConfigStateResult RetrievePreferredConfigState(ConfigContext context)
    {
        return PreferredConfigStateResult.Default;
    }

    /// <summary>
    /// The XML is passed by reference, so an override can replace it before import.
    /// </summary>
    public virtual void OnImportConfiguration(ref string configurationXml)
    {
    }
}
