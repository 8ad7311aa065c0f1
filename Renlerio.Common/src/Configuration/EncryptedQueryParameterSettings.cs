/*
 * Supplies the shared key, key name, token age and nonce switch for encrypted query parameters.
 * The values come from the Renlerio/encryptedQueryParameterSettings node of the application
 * configuration file. IsImplemented is fixed at type initialization by parsing that file as plain
 * XML. The public properties read through impl, which parses the node on first use, caches the
 * result and keeps a default for each element that is missing or unreadable.
 */
using System;
using System.Configuration;
using System.Web;
using System.Xml.Serialization;
using System.Xml;

namespace Renlerio.Common.Configuration
{
    public sealed class EncryptedQueryParameterSettings
    {
        /// <summary>
        /// Must stay above IsImplemented, because static initializers run in text order and
        /// nodeExists would otherwise read a null path.
        /// </summary>
        private static readonly string nodePath = "Renlerio/encryptedQueryParameterSettings";
        private static Impl implementation;

        public static bool IsImplemented = nodeExists();
        private static bool implementationLoaded = false;

        private sealed class Handler : ConfigSectionHandlerBase
        {
            protected override System.Type DeserializedType => typeof(Impl);
        }

        private EncryptedQueryParameterSettings()
        {
        }

        public static string KeyName => impl.KeyName;

        public static string SharedKey => impl.SharedKey;

        public static int MaxTokenAge => impl.MaxTokenAge;

        public static bool UseNonce => impl.UseNonce;

        private static Impl impl
        {
            get
            {
                // Loads at most once. A missing node still yields an Impl full of defaults, so the
                // flag is set and the file is not parsed again.
                if(!implementationLoaded)
                {
                    implementation = forceLoadEncryptedQueryParameterSettings();
                    implementationLoaded = true;
                }

                return implementation;
            }
        }

        private static bool nodeExists()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                string fileLocation = System.AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                doc.Load(fileLocation);
                // The path is relative to the root configuration element. A missing node makes
                // node null, so HasChildNodes throws and the outer catch returns false.
                XmlNode node = doc.DocumentElement.SelectSingleNode(nodePath);

                if (node.HasChildNodes)
                {
                    try 
                    {
                        // A missing sharedKey element makes SelectSingleNode return null and
                        // InnerText throw, which gives false.
                        string sharedKey = node.SelectSingleNode("sharedKey").InnerText;
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        private static Impl forceLoadEncryptedQueryParameterSettings()
        {
            Impl value = new Impl();

            try
            {
                XmlDocument doc = new XmlDocument();
                string fileLocation = System.AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                doc.Load(fileLocation);
                XmlNode node = doc.DocumentElement.SelectSingleNode(nodePath);

                // Each element is read in its own try, so one bad value keeps only that property's
                // default and the other properties are still read.
                if(node.HasChildNodes)
                {
                    try 
                    {
                        value.SharedKey = node.SelectSingleNode("sharedKey").InnerText;
                    }
                    catch 
                    {
                        //Swallow
                    }
                    
                    try
                    {
                        value.KeyName = node.SelectSingleNode("keyName").InnerText;
                    }
                    catch
                    {
                        //Swallow
                    }

                    try
                    {
                        // Example: a maxTokenAge of "abc" makes Convert.ToInt32 throw, so
                        // MaxTokenAge stays 90.
                        value.MaxTokenAge = Convert.ToInt32(node.SelectSingleNode("maxTokenAge").InnerText);
                    }
                    catch
                    {
                        //Swallow
                    }

                    try
                    {
                        // Convert.ToBoolean accepts only true or false, in any letter case. A
                        // value such as 1 throws, and UseNonce stays false.
                        value.UseNonce = Convert.ToBoolean(node.SelectSingleNode("useNonce").InnerText);
                    }
                    catch
                    {
                        //Swallow
                    }
                }
            }
            catch 
            {
                //Swallow
            }
            
            return value;
        }

        [XmlRoot("encryptedQueryParameterSettings")]
        private sealed class Impl
        {
            /// <summary>
            /// Falls back to a new Impl with the defaults below when the section is missing or is
            /// not an Impl.
            /// </summary>
            internal static Impl Instance => ImplProvider.Instance ?? new Impl();

            [XmlElement("sharedKey")]
            public string SharedKey { get; set; } = null;

            [XmlElement("keyName")]
            public string KeyName { get; set; } = "auth";

            [XmlElement("maxTokenAge")]
            public int MaxTokenAge { get; set; } = 90;

            [XmlElement("useNonce")]
            public bool UseNonce { get; set; } = false;

            public sealed class ImplProvider
            {
                internal static readonly Impl Instance;

                static ImplProvider()
                {
                    Instance = ConfigurationManager.GetSection("Renlerio/encryptedQueryParameterSettings") as Impl;
                }
            }
        }
    }
}
