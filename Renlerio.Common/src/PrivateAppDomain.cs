using System;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Security.Policy;

namespace Renlerio.Common
{
   /// <summary>
   /// Creates a private application domain for hosting objects/serices that need an isolated environment for
   /// security or dynamic modifications.
   /// </summary>
   [Serializable]
   public abstract class PrivateAppDomain : IDisposable
   {
      private readonly AppDomain _privDomain;

      #region Constructors and destructor (syntactically enforced)
      protected PrivateAppDomain()
              : this(DefaultAppDomainName, null)
      { }

      protected PrivateAppDomain(string name)
              : this(name, null)
      { }

      protected PrivateAppDomain(string name, AppDomainSetup setupInfo)
      {
         _privDomain = getPrivAppDomain(name, setupInfo);
         if (_privDomain != null)
         {
            AppDomain.Unload(_privDomain);
         }
         _privDomain = getPrivAppDomain(name, setupInfo);
      }
      #endregion

      public void Dispose()
      {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Unloads only when called from Dispose(); with false it does nothing.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
         if (disposing && _privDomain != null)
         {
            AppDomain.Unload(_privDomain);
         }
      }

      private static AppDomain getPrivAppDomain(string name, AppDomainSetup setupInfo)
      {
         // The new domain receives a copy of the current domain's evidence.
         var e = new Evidence(AppDomain.CurrentDomain.Evidence);
         var pd = AppDomain.CreateDomain(name, e, setupInfo);
         return pd;
      }

      protected static byte[] ReadAssemblyBytes(string fileName)
      {
         byte[] assemblyBytes;
         // FileShare.Read lets other readers keep the file open while its whole content is read
         // into memory.
         using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
         {
            assemblyBytes = new byte[fs.Length];
            fs.Read(assemblyBytes, 0, assemblyBytes.Length);
         }

         return assemblyBytes;
      }

      protected internal AppDomain AppDomain
      {
         get
         {
            return _privDomain;
         }
      }

      protected Assembly LoadAssemblyFromFile(string fileName)
      {
         // Get the bytes from an assembly image expected to be located at fileName.
         var assemblyBytes = ReadAssemblyBytes(fileName);

         // Load this image into the target app domain and return the reference to the resulting assembly.
         return LoadAssemblyFromBytes(assemblyBytes);
      }

      protected Assembly LoadAssemblyFromBytes(byte[] bytes)
      {
         // A failed load is tried once more; if that also fails, its exception leaves the method.
         try
         {
            // Null or empty input returns null without calling Load.
            var retAssembly = (bytes != null && bytes.Length > 0) ? _privDomain.Load(bytes) : null;
            return retAssembly;
         }
         catch
         {
            // Try once more to load the given assembly into the context of the private domain.
            var retAssembly = (bytes != null && bytes.Length > 0) ? _privDomain.Load(bytes) : null;
            return retAssembly;
         }
      }

      public const string DefaultAppDomainName = @"PrivAppDomain";
   }
}
