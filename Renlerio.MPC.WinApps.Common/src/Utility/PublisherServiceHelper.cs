/*
 * Wraps calls to the publisher web service. Each operation builds a PublishClient through
 * CreateServiceClient and fills a parameter object with the host system account, whose user name
 * and password are encrypted with StringEncryptor. It then makes one service call and disposes the
 * client when the using block ends. CreateServiceClient chooses the binding from the URL scheme,
 * the basic-auth flag and runtime support, and it can change the process-wide default web proxy.
 * Downloaded configs are written only inside the caller's destination directory.
 */
using Renlerio.Common.Network;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Utility;
using Renlerio.MPC.WinApps.Common.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Renlerio.MPC.WinApps.Common.Utility
{
    public static class PublisherServiceHelper
    {
        public const string PublisherServicePath = "/renlerio.services/publisher";
        public const string PublisherServiceName = "publish.svc";

        /// <summary>
        /// Returns the written paths in the order the service lists the configs, or an empty list
        /// when it sends none. A bad name throws partway through, and files already written stay on
        /// disk.
        /// </summary>
        public static List<string> RetrieveConfigFiles(PublisherServiceCredentials svcCreds, string destDir)
        {
            List<string> filePaths = new List<string>();

            using (PublishClient svcClnt = CreateServiceClient(svcCreds))
            {
                GetConfigsParameters svcParms = new GetConfigsParameters
                {
                    UseIntegratedCredentials = svcCreds.UseHostSystemCredentials,
                    ServiceAccountUserName = StringEncryptor.Encrypt(svcCreds.HostSystemUserName),
                    ServiceAccountPassword = StringEncryptor.Encrypt(svcCreds.HostSystemPassword)
                };

                GetConfigsResults svcRslts = svcClnt.GetConfigs(svcParms);

                foreach (ConfigInfo c in svcRslts.Configs)
                {
                    // If c.Name is rooted or holds "..", Path.Combine can point outside destDir.
                    // For example, destDir "C:\cfg" and name "..\x.ini" resolve to "C:\x.ini",
                    // which the next check rejects.
                    string file = Path.Combine(destDir, c.Name);
                    if (!IsInsideDirectory(destDir, file))
                    {
                        throw new InvalidDataException("Config file name resolves outside the destination directory: " + c.Name);
                    }
                    // Overwrites any existing file with the same name.
                    File.WriteAllText(file, c.Contents);
                    filePaths.Add(file);
                }
            }

            return filePaths;
        }

        /// <summary>
        /// Compares full, normalized paths case-insensitively. An empty or null baseDir means the
        /// current directory.
        /// </summary>
        private static bool IsInsideDirectory(string baseDir, string path)
        {
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            // The trailing separator keeps a sibling from matching: with base "C:\cfg\", the path
            // "C:\cfgx\a.ini" is rejected. The base directory itself, "C:\cfg", also fails,
            // because it lacks the final separator.
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                baseFull += Path.DirectorySeparatorChar;
            }

            string pathFull = Path.GetFullPath(path);
            return pathFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Sends only the file name, not its directory, with the whole file read as text. A missing
        /// file throws while the parameters are built, and the using block still disposes the
        /// client.
        /// </summary>
        public static void SaveConfigFile(PublisherServiceCredentials svcCreds, string sourceFilePath)
        {
            using (PublishClient svcClnt = CreateServiceClient(svcCreds))
            {
                SaveConfigParameters svcParms = new SaveConfigParameters
                {
                    UseIntegratedCredentials = svcCreds.UseHostSystemCredentials,
                    ServiceAccountUserName = StringEncryptor.Encrypt(svcCreds.HostSystemUserName),
                    ServiceAccountPassword = StringEncryptor.Encrypt(svcCreds.HostSystemPassword),
                    Config = new ConfigInfo
                    {
                        Name = Path.GetFileName(sourceFilePath),
                        Contents = File.ReadAllText(sourceFilePath)
                    }
                };

                svcClnt.SaveConfig(svcParms);
            }
        }

        /// <summary>
        /// The caller owns the returned client and must dispose it, as the other methods here do.
        /// </summary>
        public static PublishClient CreateServiceClient(PublisherServiceCredentials svcCreds)
        {
            // full service url
            string fullServiceUrl = svcCreds.FullPubServiceUrl; 

            // get security mode
            SecurityMode securityMode = fullServiceUrl.StartsWith("https", StringComparison.InvariantCultureIgnoreCase) ? 
                                        SecurityMode.Transport :
                                        SecurityMode.None;

            // create service binding; a runtime without WSHttpContextBinding (Mono's WCF) reaches the
            // service's BasicHttpBinding endpoint instead, and so does a site that uses basic
            // authentication: its user name and password go in the HTTP header, over plain http too,
            // on the MTOM endpoint
            Binding svcBnd = MPC.Common.Utility.PublisherServiceHelper.ContextBindingSupported && !svcCreds.PubServiceUsesBasicAuth ? CreateContextBinding(securityMode) : MPC.Common.Utility.PublisherServiceHelper.CreateBasicBinding(securityMode);
            // The cast holds because a basic-auth site always takes the CreateBasicBinding branch
            // above.
            if (svcCreds.PubServiceUsesBasicAuth)
            {
                BasicHttpBinding basicBnd = (BasicHttpBinding)svcBnd;
                basicBnd.MessageEncoding = WSMessageEncoding.Mtom;
                basicBnd.Security.Mode = securityMode == SecurityMode.Transport ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.TransportCredentialOnly;
                basicBnd.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
            }

            // configure service endpoint
            EndpointAddress endpoint = new EndpointAddress(fullServiceUrl);

            // create service client
            PublishClient svcClnt = new PublishClient(svcBnd, endpoint);
            if (svcCreds.PubServiceUsesBasicAuth)
            {
                // Only basic-auth sites get these HTTP credentials. The host system account still
                // travels, encrypted, inside each request's parameters.
                svcClnt.ClientCredentials.UserName.UserName = svcCreds.PubServiceUserName;
                svcClnt.ClientCredentials.UserName.Password = svcCreds.PubServicePassword;
            }

            // check for proxy credentials
            if (svcCreds.HasProxyCredentials)
            {
                // Replaces the default proxy for the whole process, not just this client, so later
                // web requests use it too. Without proxy credentials the existing default is left
                // as it is.
                WebRequest.DefaultWebProxy = NetworkHelper.GetProxyServer(NetworkHelper.BuildCredentials(svcCreds.ProxyAccountUserName, svcCreds.ProxyAccountPassword));
            }

            return svcClnt;
        }

        /// <summary>
        /// Apart from CreateServiceClient, so that a runtime lacking WSHttpContextBinding never
        /// compiles a method that names it.
        /// </summary>
        private static Binding CreateContextBinding(SecurityMode securityMode)
        {
            // The second argument turns reliable sessions off.
            WSHttpContextBinding svcBnd = new WSHttpContextBinding(securityMode, false)
            {
                MessageEncoding = WSMessageEncoding.Mtom,
                MaxReceivedMessageSize = int.MaxValue
            };

            // adjust binding reader quotas
            svcBnd.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            // Quotas are raised to the maximum so large config contents and directory listings are
            // not rejected while being read.
            svcBnd.ReaderQuotas.MaxArrayLength = int.MaxValue;

            // set transport client credential type
            svcBnd.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;

            // enable web proxy
            svcBnd.UseDefaultWebProxy = true;

            // UseDefaultWebProxy makes this binding pick up the proxy that CreateServiceClient may
            // set in WebRequest.DefaultWebProxy.
            return svcBnd;
        }

        /// <summary>
        /// Passes filters and rootDirectory to the service unchanged. Only the DirectoryEntry is
        /// returned, and the client is disposed as the return leaves the using block.
        /// </summary>
        public static DirectoryEntry RetrieveDirectoryEntry(PublisherServiceCredentials svcCreds, Dictionary<string, string> filters, string rootDirectory)
        {
            using (PublishClient svcClnt = CreateServiceClient(svcCreds))
            {
                GetDirectoryEntryParameters svcParams = new GetDirectoryEntryParameters
                {
                    UseIntegratedCredentials = svcCreds.UseHostSystemCredentials,
                    ServiceAccountUserName = StringEncryptor.Encrypt(svcCreds.HostSystemUserName),
                    ServiceAccountPassword = StringEncryptor.Encrypt(svcCreds.HostSystemPassword),
                    RootDirectory = rootDirectory,
                    Filters = filters
                };

                GetDirectoryEntryResults svcRslt = svcClnt.GetDirectoryEntry(svcParams);

                return svcRslt.DirectoryEntry;
            }
        }

        /// <summary>
        /// Returns the whole results object rather than a bool, so callers read the answer from its
        /// fields.
        /// </summary>
        public static GetFileExistsResults DoesFileExist(PublisherServiceCredentials svcCreds, string file)
        {
            using (PublishClient svcClnt = CreateServiceClient(svcCreds))
            {
                GetFileExistsParameters svcParams = new GetFileExistsParameters
                {
                    UseIntegratedCredentials = svcCreds.UseHostSystemCredentials,
                    ServiceAccountUserName = StringEncryptor.Encrypt(svcCreds.HostSystemUserName),
                    ServiceAccountPassword = StringEncryptor.Encrypt(svcCreds.HostSystemPassword),
                    File = file
                };

                GetFileExistsResults svcRslt = svcClnt.FileExists(svcParams);

                return svcRslt;
            }
        }

        /// <summary>
        /// Reads the entire source file into memory before sending. The file and extensions
        /// arguments describe the target on the service side, and sourceFile is the local file
        /// read.
        /// </summary>
        public static void UploadFile(PublisherServiceCredentials svcCreds, string file, string[] extensions, string sourceFile)
        {
            using (PublishClient svcClnt = CreateServiceClient(svcCreds))
            {
                UploadFileParameters svcParams = new UploadFileParameters
                {
                    UseIntegratedCredentials = svcCreds.UseHostSystemCredentials,
                    ServiceAccountUserName = StringEncryptor.Encrypt(svcCreds.HostSystemUserName),
                    ServiceAccountPassword = StringEncryptor.Encrypt(svcCreds.HostSystemPassword),
                    FileInfo = new NewFileInfo
                    {
                        File = file,
                        Extensions = extensions,
                        Contents = File.ReadAllBytes(sourceFile)
                    }
                };

                svcClnt.UploadFile(svcParams);
            }
        }
    }
}
