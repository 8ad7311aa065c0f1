/*
 * Serializes a configuration set into one XML document string. Write runs writeImpl against an
 * XmlTextWriter over an in-memory UTF-8 buffer, and writeImpl emits a root element carrying the
 * revision, then each configuration's XML, then a hostheader element. writeConfigs delegates each
 * configuration to ConfigurationWriterXmlV1 and splices its output in as raw markup. Write returns
 * null when writeImpl declines to produce output.
 */
using Renlerio.Core.Utility;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;

namespace Renlerio.MPC.Common.Sdk.ConfigModel.IO
{ // ReSharper disable InconsistentNaming

  public sealed class ConfigurationSetWriterXmlV1 : ConfigurationSetWriterBase
  {
    /// <summary>
    /// Boolean attribute values are written as these digits, for example isnull="1".
    /// </summary>
    private const string TRUE = "1";
    private const string FALSE = "0";

    #region Instance relevant stuff

    internal ConfigurationSetWriterXmlV1(IConfigurationSet configurationSet, WriteConfigurationFlags flags = WriteConfigurationFlags.None)
        : base(configurationSet, flags)
    {}

    public override ConfigurationSpec Spec
    {
      get { return ConfigurationSpec.XmlV1; }
    }

    public override string Write()
    {
      string result = null;

      var sw = new StringWriterWithEncoding(new StringBuilder(), Encoding.UTF8);
      using (var writer = new XmlTextWriter(sw) { Formatting = Formatting.None })
      {
        bool isWriteImplOk;

        try
        {
          isWriteImplOk = writeImpl(writer, ConfigurationSet);
        }
        finally
        {
          // Closing flushes all buffered output into the string writer before it is read below.
          writer.Close();
        }

        // When writeImpl returned false, result stays null, so callers get null rather than a
        // partial document.
        if (isWriteImplOk)
          result = sw.ToString();
      }

      return (result);
    }

    private bool isEmpty(IConfigurationSet configSet)
    {
      Debug.Assert(configSet != null);

      return (configSet.Count == 0);
    }

    private bool writeImpl(XmlTextWriter w, IConfigurationSet configSet)
    {
      // A null set, or an empty set without AllowEmpty, yields no document.
      if (configSet == null ||
         (isEmpty(configSet) && !IsFlagSet(WriteConfigurationFlags.AllowEmpty)))
        return (false);

      w.WriteStartDocument(true);

      w.WriteStartElement("mpcconfiguration");
      w.WriteAttributeString("revision", configSet.Revision.ToString());

      writeConfigs(w, configSet);
      writeHostHeader(w, configSet);

      w.WriteEndElement();

      w.WriteEndDocument();

      return (true);
    }

    private void writeHostHeader(XmlTextWriter w, IConfigurationSet configSet)
    {
      if (configSet.Count > 0)
      {
        w.WriteStartElement("hostheader");

        // Skips items whose ForwardState is "hold" and aggregated headers; the list is reversed
        // before the per-name Distinct, so entries from later items are met first.
        foreach (var header in configSet.Where(x => string.Equals(x.ForwardState, "hold") == false).SelectMany(csi => csi.ConfigObj.HostHeaders.Where(x => x.IsAggregated == false)).Reverse().Distinct(chh => chh.Name))
          writeHostHeader(header);

        w.WriteEndElement();
      }

      void writeHostHeader(IConfigurationHostHeader header)
      {
        w.WriteStartElement(header.Name);
        // A null value becomes an isnull attribute with no text, which keeps it apart from an
        // empty string.
        if (header.Value == null)
          w.WriteAttributeString("isnull", TRUE);
        else
          w.WriteValue(header.Value);
        w.WriteEndElement();
      }
    }

    private void writeConfigs(XmlTextWriter w, IConfigurationSet configSet)
    {
      var flagsForConfigObjs = Flags;
      // The cleared AllowTables flag is also stored back into Flags, so it stays cleared for this
      // writer after the call.
      flagsForConfigObjs = Flags = flagsForConfigObjs & (~WriteConfigurationFlags.AllowTables);

      foreach (var configItem in configSet.Configurations)
      {
        using (var writer = new ConfigurationWriterXmlV1(configItem.ConfigObj, flagsForConfigObjs))
        {
          // Each nested writer's output is inserted without escaping.
          w.WriteRaw(writer.Write());
        }
      }
    }

    #endregion Instance relevant stuff
  }

  // ReSharper restore InconsistentNaming
}
