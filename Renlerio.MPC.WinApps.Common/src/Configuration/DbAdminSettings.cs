/*
 * Supplies a script folder path read from the "Renlerio/dbAdmin" configuration section, or a
 * "Scripts" folder beside the executing assembly when the section gives no usable value. The
 * static ScriptPath forwards to Impl.Instance. That is the section object loaded once by
 * ImplProvider, or a new Impl when the section yields nothing. Environment variables in the path
 * are expanded on every read.
 */
using System;
using System.Configuration;
using System.Configuration.Provider;
using System.Security.Permissions;
using System.Web.Configuration;
using System.Xml;
using System.Xml.Serialization;
using Renlerio.Common;
using Renlerio.Common.Configuration;
using Renlerio.Common.Utility;
using System.IO;
using System.Reflection;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.WinApps.Common.Configuration
{
  public sealed class DbAdminSettings
  {
    /// <summary>
    /// The private constructor blocks instances, so the type only carries static members and nested
    /// types.
    /// </summary>
    private DbAdminSettings()
    {
    }

    public static string ScriptPath
    {
      get { return Impl.Instance.ScriptPath; }
    }

    private class Handler : Renlerio.Common.Configuration.ConfigSectionHandlerBase
    {
      /// <summary>
      /// Names Impl as the type that the section's content becomes.
      /// </summary>
      protected override Type DeserializedType
      {
        get { return typeof(Impl); }
      }
    }

    [XmlRoot("dbAdmin")]
    public sealed class Impl
    {
      private string _scriptPath;

      internal static Impl Instance
      {
        get
        {
          // When GetSection returns null or an object that is not an Impl, each call builds a new
          // Impl, so the default path is worked out again on every read.
          return ImplProvider.Instance ?? new Impl();
        }
      }

      private static class ImplProvider
      {
        internal static readonly Impl Instance;
        /// <summary>
        /// The static constructor runs once per application domain, on first access to Instance, so
        /// the section is read a single time.
        /// </summary>
        static ImplProvider()
        {
          Instance = ConfigurationManager.GetSection("Renlerio/dbAdmin") as Impl;
        }
      }
      
      [XmlElement("scriptPath")]
      public string ScriptPath 
      { 
        get 
        {
          // Example: an empty value, or one matching "\\Scripts\\", with the assembly in C:\App
          // becomes C:\App\Scripts. The default is written back, so later reads on a shared
          // instance skip this step.
          if (String.IsNullOrEmpty(_scriptPath) || _scriptPath.AreEqual("\\Scripts\\"))
          {
            var defaultPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            _scriptPath = Path.Combine(defaultPath, "Scripts");
          }

          // The expansion isn't stored, so %VAR% tokens resolve against the environment as it is
          // at each read.
          return Environment.ExpandEnvironmentVariables(_scriptPath);
        }
        set
        {
          _scriptPath = value;
        }
      }
    }
  }
}
