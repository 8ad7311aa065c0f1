/*
 * Calls the publisher web service over WCF to fetch and save config files, read directory entries,
 * check for and upload files, and query service status. Each call builds a fresh PublishClient
 * through CreateServiceClient and fills the request with the OAuth token and the host-system
 * account, whose user name and password pass through StringEncryptor.Encrypt. The client is
 * disposed when the call returns. CreateServiceClient picks transport security from the URL
 * scheme, and picks a context or basic binding from runtime support and basic authentication. It
 * can also change the process-wide default web proxy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Renlerio.Common.Utility;
using Renlerio.Core.Network;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.Network.Services;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Net;
using System.Web;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Network;

namespace Renlerio.MPC.Common.Utility
{
  public static class PublisherServiceHelper
  {
    public const string PublisherServicePath = "/renlerio.services/publisher";
    public const string PublisherServiceName = "publish.svc";

    public static List<string> RetrieveConfigFiles(PublisherServiceCredentials svcCreds, string destDir)
    {
      List<string> configFiles = new List<string>();

      using (var client = PublisherServiceHelper.CreateServiceClient(svcCreds))
      {
        GetConfigsParameters goc_param = new GetConfigsParameters
        {
          UseIntegratedCredentials = svcCreds.UseHostSystemCredentials,
          ServiceAccountUserName = StringEncryptor.Encrypt(svcCreds.HostSystemUserName),
          ServiceAccountPassword = StringEncryptor.Encrypt(svcCreds.HostSystemPassword),
          ServiceOAuthAccessToken = svcCreds.OAuthAccessToken
        };
        GetConfigsResults goc_results = client.GetConfigs(goc_param);

        foreach (ConfigInfo configFile in goc_results.Configs)
        {
          // Path.Combine returns the name itself when the name is rooted, and a name such as
          // ..\x.config climbs out of destDir, so each resolved path is checked before writing.
          // Existing files are overwritten, and files written before a failing one stay on disk.
          string path = Path.Combine(destDir, configFile.Name);
          if (!IsPathInsideDirectory(path, destDir))
            throw new InvalidOperationException($"Config file name '{configFile.Name}' resolves outside the destination directory.");
          File.WriteAllText(path, configFile.Contents);
          configFiles.Add(path);
        }
      }

      return configFiles;
    }

    private static bool IsPathInsideDirectory(string path, string directory)
    {
      // A separator is appended to the base so that C:\cfg2\a is not taken as inside C:\cfg. An
      // empty directory means the current one, and the comparison ignores case.
      string baseFull = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory)
        .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
      string fullPath = Path.GetFullPath(path);
      return fullPath.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
    }

    public static void SaveConfigFile(PublisherServiceCredentials svcCreds, string sourceFilePath)
    {
      using (var client = PublisherServiceHelper.CreateServiceClient(svcCreds))
      {
        // Only the bare file name and the file's text go to the service; the source directory is
        // not sent.
        SaveConfigParameters sc_param = new SaveConfigParameters
        {
          UseIntegratedCredentials = svcCreds.UseHostSystemCredentials,
          ServiceAccountUserName = StringEncryptor.Encrypt(svcCreds.HostSystemUserName),
          ServiceAccountPassword = StringEncryptor.Encrypt(svcCreds.HostSystemPassword),
          ServiceOAuthAccessToken = svcCreds.OAuthAccessToken,
          Config = new ConfigInfo
          {
            Name = Path.GetFileName(sourceFilePath),
            Contents = File.ReadAllText(sourceFilePath)
          }
        };

        client.SaveConfig(sc_param);
      }
    }

    public static PublishClient CreateServiceClient(PublisherServiceCredentials svcCreds)
    {
      string pubSvcUrl = svcCreds.FullPubServiceUrl;

      // Any URL that starts with https, in any letter case, gets transport security, and every
      // other URL gets none.
      SecurityMode mode = pubSvcUrl.StartsWith("https", System.StringComparison.InvariantCultureIgnoreCase) ? SecurityMode.Transport : SecurityMode.None;
      // A runtime without WSHttpContextBinding (Mono's WCF) reaches the service's BasicHttpBinding
      // endpoint instead, and so does a site that uses basic authentication: its user name and
      // password go in the HTTP header, over plain http too, on the MTOM endpoint.
      Binding binding = ContextBindingSupported && !svcCreds.PubServiceUsesBasicAuth ? CreateContextBinding(mode) : CreateBasicBinding(mode);
      if (svcCreds.PubServiceUsesBasicAuth)
      {
        // The cast holds because with basic authentication the line above always chooses
        // CreateBasicBinding. The MTOM encoding and security mode set here replace what that
        // method set.
        var basicBinding = (BasicHttpBinding)binding;
        basicBinding.MessageEncoding = WSMessageEncoding.Mtom;
        basicBinding.Security.Mode = mode == SecurityMode.Transport ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.TransportCredentialOnly;
        basicBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
      }

      EndpointAddress ep_addr = new EndpointAddress(pubSvcUrl);
      PublishClient pubClient = new PublishClient(binding, ep_addr);
      if (svcCreds.PubServiceUsesBasicAuth)
      {
        // The basic-auth user name and password are set on the client before it is returned, so
        // they apply from its first call.
        pubClient.ClientCredentials.UserName.UserName = svcCreds.PubServiceUserName;
        pubClient.ClientCredentials.UserName.Password = svcCreds.PubServicePassword;
      }

      // This replaces WebRequest.DefaultWebProxy for the whole process, and the new proxy stays in
      // force for later requests after this client is gone.
      if (svcCreds.HasProxyCredentials)
        WebRequest.DefaultWebProxy = NetworkHelper.GetProxyServer(NetworkHelper.BuildCredentials(svcCreds.ProxyAccountUserName, svcCreds.ProxyAccountPassword));

      return pubClient;
    }

    /// <summary> False on a runtime without WSHttpContextBinding (Mono's WCF); 004's helper asks too. </summary>
    public static readonly bool ContextBindingSupported = Type.GetType("System.ServiceModel.WSHttpContextBinding, " + typeof(BasicHttpBinding).Assembly.FullName) != null;

    /// <summary>
    /// Apart from CreateServiceClient, so that a runtime lacking WSHttpContextBinding never compiles
    /// a method that names it.
    /// </summary>
    private static Binding CreateContextBinding(SecurityMode mode)
    {
      // The second argument turns reliable sessions off. The limits at Int32.MaxValue let large
      // replies, such as config contents or directory listings, be read in one message, and no
      // HTTP client credential is sent.
      WSHttpContextBinding binding = new WSHttpContextBinding(mode, false)
      {
        MessageEncoding = WSMessageEncoding.Mtom,
        MaxReceivedMessageSize = Int32.MaxValue
      };
      binding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
      binding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
      binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
      binding.UseDefaultWebProxy = true;
      return binding;
    }

    /// <summary>
    /// The same limits over SOAP 1.1, text-encoded: the binding where ContextBindingSupported is false
    /// (CreateServiceClient also starts from it for a site that uses basic authentication).
    /// </summary>
    public static Binding CreateBasicBinding(SecurityMode mode)
    {
      // The security mode here follows only the URL scheme; for basic authentication,
      // CreateServiceClient changes it and the encoding afterwards.
      BasicHttpBinding binding = new BasicHttpBinding(mode == SecurityMode.Transport ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None)
      {
        MaxReceivedMessageSize = Int32.MaxValue
      };
      binding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
      binding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
      binding.UseDefaultWebProxy = true;
      return binding;
    }

    public static DirectoryEntry RetrieveDirectoryEntry(PublisherServiceCredentials svcCreds, Dictionary<string, string> filters, string rootDirectory)
    {
      using (var client = PublisherServiceHelper.CreateServiceClient(svcCreds))
      {
        GetDirectoryEntryParameters gde_param = new GetDirectoryEntryParameters()
        {
          UseIntegratedCredentials = svcCreds.UseHostSystemCredentials,
          ServiceAccountUserName = StringEncryptor.Encrypt(svcCreds.HostSystemUserName),
          ServiceAccountPassword = StringEncryptor.Encrypt(svcCreds.HostSystemPassword),
          ServiceOAuthAccessToken = svcCreds.OAuthAccessToken,
          RootDirectory = rootDirectory,
          Filters = filters
        };

        // The result is taken before the using block ends, so the client is disposed only after
        // the reply is in hand.
        GetDirectoryEntryResults gde_results = client.GetDirectoryEntry(gde_param);
        return gde_results.DirectoryEntry;
      }
    }

    public static GetFileExistsResults DoesFileExist(PublisherServiceCredentials svcCreds, string file)
    {
      using (var client = PublisherServiceHelper.CreateServiceClient(svcCreds))
      {
        GetFileExistsParameters gfe_param = new GetFileExistsParameters()
        {
          UseIntegratedCredentials = svcCreds.UseHostSystemCredentials,
          ServiceAccountUserName = StringEncryptor.Encrypt(svcCreds.HostSystemUserName),
          ServiceAccountPassword = StringEncryptor.Encrypt(svcCreds.HostSystemPassword),
          ServiceOAuthAccessToken = svcCreds.OAuthAccessToken,
          File = file
        };

        GetFileExistsResults gfe_result = client.FileExists(gfe_param);
        return gfe_result;
      }
    }

    public static void UploadFile(PublisherServiceCredentials svcCreds, string file, string[] extensions, string sourceFile)
    {
      using (var client = PublisherServiceHelper.CreateServiceClient(svcCreds))
      {
        // The whole source file is read into memory and sent as one byte array.
        UploadFileParameters ufp = new UploadFileParameters
        {
          UseIntegratedCredentials = svcCreds.UseHostSystemCredentials,
          ServiceAccountUserName = StringEncryptor.Encrypt(svcCreds.HostSystemUserName),
          ServiceAccountPassword = StringEncryptor.Encrypt(svcCreds.HostSystemPassword),
          ServiceOAuthAccessToken = svcCreds.OAuthAccessToken,
          FileInfo = new NewFileInfo
          {
            File = file,
            Extensions = extensions,
            Contents = File.ReadAllBytes(sourceFile)
          }
        };

        client.UploadFile(ufp);
      }
    }

    /// <summary>
    /// Unlike the other calls, this one uses the caller's client and leaves its disposal to the
    /// caller.
    /// </summary>
    public static GetPublishSvcStatusResults GetPublishStatus(PublishClient client)
    {
      return client.GetPublishSvcStatus(new GetPublishSvcStatusParameters());
    }

    public static string RetrievePublisherServiceUrl(HttpRequest request)
    {
      // A non-empty configured URL wins. Otherwise the URL is built from the request's scheme,
      // host and explicit port, the port being included even when it is the default. The virtual
      // Renlerio folder path follows, with ".services/Publisher" appended.
      return string.IsNullOrEmpty(ExpSettings.Site.Services.Publisher.PublisherServiceUrl)
        ? $"{request.Url.GetLeftPart(UriPartial.Scheme)}{request.Url.Host}:{request.Url.Port}{WebPath.GetPath(WebPathEntry.RenlerioFolder, WebPathType.Virtual).TrimSlash()}.services/Publisher"
        : ExpSettings.Site.Services.Publisher.PublisherServiceUrl;
    }
  }
}
