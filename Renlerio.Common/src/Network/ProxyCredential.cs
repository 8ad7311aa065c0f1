/*
 * XML-serializable pair of proxy user name and password that converts implicitly to a
 * NetworkCredential.
 */
using System;
using System.Net;
using System.Xml.Serialization;

namespace Renlerio.Core.Network
{
    [Serializable]
    public class ProxyCredential
    {
        #region Properties

        [XmlElement("proxyUserName")]
        public string ProxyUserName { get; set; }

        [XmlElement("proxyPassword")]
        public string ProxyPassword { get; set; }
        #endregion

        #region Credentials

        /// <summary>
        /// Marked obsolete as an error, so any call to it fails to compile; conversion goes through
        /// the implicit operator instead.
        /// </summary>
        [Obsolete("Use implicit operator instead.", true)]
        public NetworkCredential GetCredentials()
        {
            return new NetworkCredential(ProxyUserName, ProxyPassword);
        }

        public static implicit operator NetworkCredential(ProxyCredential credential)
        {
            // A null ProxyCredential converts to a null NetworkCredential rather than throwing,
            // and no domain is set.
            return (credential != null) ? 
                new NetworkCredential(credential.ProxyUserName, credential.ProxyPassword) 
                : null;
        }
        #endregion
    }
}
