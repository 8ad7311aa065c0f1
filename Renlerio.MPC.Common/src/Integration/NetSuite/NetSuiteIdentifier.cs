using System;
using System.Net;
using System.Xml.Serialization;
using Renlerio.Core.Network;
using Renlerio.Core.Network.Security;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.Integration.NetSuite
{
    /// <summary>
    /// Serializable class providing detailed information about a NetSuite account.
    /// </summary>
    [Serializable]
    public class NetSuiteIdentifier : INetSuiteIdentifier, ICloneable
    {
        /// <summary>
        /// The version names use a dotted form. NetSuiteSettingsImpl.VersionStr converts the dots
        /// to underscores to match NsVersion member names, for example "Ns2015.2" becomes
        /// NsVersion.Ns2015_2.
        /// </summary>
        public const string Ns2012_2 = "Ns2012.2";
        public const string Ns2013_1 = "Ns2013.1";
        public const string Ns2013_2 = "Ns2013.2";
        public const string Ns2014_1 = "Ns2014.1";
        public const string Ns2014_2 = "Ns2014.2";
        public const string Ns2015_1 = "Ns2015.1";
        public const string Ns2015_2 = "Ns2015.2";
        public const string Ns2016_1 = "Ns2016.1";
        public const string Ns2016_2 = "Ns2016.2";
        public const string Ns2017_1 = "Ns2017.1";
        public const string Ns2017_2 = "Ns2017.2";
        public const string Ns2018_1 = "Ns2018.1";
        public const string Ns2018_2 = "Ns2018.2";
        public const string Ns2019_1 = "Ns2019.1";
        public const string Ns2019_2 = "Ns2019.2";
        public const string Ns2020_1 = "Ns2020.1";

        #region Private fields

        /// <summary>
        /// The configuration URL is not a constructor parameter. Clone and CreateIdentifier copy it
        /// separately through ConfiguratorRootUrl.
        /// </summary>
        private NsVersion _version;
        private string _account;
        private string _userEmail;
        private string _password;
        private string _consumerKey;
        private string _sharedSecret;
        private string _integrationKey;
        private string _integrationSecret;
        private string _tokenKey;
        private string _tokenSecret;
        private string _configuratorUrl;
        private string _roleId;
        private bool _isSandbox;
        private bool _isBeta;

        #endregion

        /// <summary>
        /// Required parameterless constructor for serialization.
        /// </summary>
        public NetSuiteIdentifier()
        {
        }

        /// <summary>
        /// Create a NetSuite identifier instance with the specified info.
        /// </summary>
        /// <param name="version">The version of NetSuite.</param>
        /// <param name="account">The NetSuite account ID.</param>
        /// <param name="userEmail">User email address required to authenticate to the system.</param>
        /// <param name="password">User password required to authenticate to the system.</param>
        /// <param name="isSandbox">Whether the credentials provided are for a sandbox account.</param>
        /// <param name="isBeta">Whether the credentials provided are for a beta account.</param>
        /// <param name="roleId">The role ID associated with the NetSuite instance (see Setup > Company > Setup Users > Manage Roles).</param>
        public NetSuiteIdentifier(NsVersion version, string account, string userEmail, string password, bool isSandbox, bool isBeta, string roleId)
            : this(version, account, userEmail, password, string.Empty, string.Empty, isSandbox, isBeta, roleId, string.Empty, string.Empty, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// Create a NetSuite identifier instance with the specified info.
        /// </summary>
        /// <param name="version">The version of NetSuite.</param>
        /// <param name="account">The NetSuite account ID.</param>
        /// <param name="userEmail">User email address required to authenticate to the system.</param>
        /// <param name="password">User password required to authenticate to the system.</param>
        /// <param name="consumerKey">The NetSuite consumer key when creating custom applications.</param>
        /// <param name="sharedSecret">The NetSuite shared secret when creating custom applications.</param>
        /// <param name="isSandbox">Whether the credentials provided are for a sandbox account.</param>
        /// <param name="isBeta">Whether the credentials provided are for a beta account.</param>
        /// <param name="roleId">The role ID associated with the NetSuite instance (see Setup > Company > Setup Users > Manage Roles).</param>
        /// <param name="tokenKey">The NetSuite token key when creating custom applications.</param>
        /// <param name="tokenSecret">The NetSuite token secret when creating custom applications.</param>
        /// <param name="integrationKey">The NetSuite integration key when creating custom applications.</param>
        /// <param name="integrationSecret">The NetSuite integration secret when creating custom applications.</param>
        public NetSuiteIdentifier(NsVersion version, string account, string userEmail, string password,
            string consumerKey, string sharedSecret, bool isSandbox, bool isBeta, string roleId, string tokenKey, string tokenSecret, string integrationKey, string integrationSecret)
        {
            // Arguments are stored as given, with no null or empty checks. The shorter constructor
            // passes string.Empty for every key, secret and token.
            _version = version;
            _account = account;
            _userEmail = userEmail;
            _password = password;
            _consumerKey = consumerKey;
            _sharedSecret = sharedSecret;
            _isSandbox = isSandbox;
            _isBeta = isBeta;
            _roleId = roleId;
            _tokenKey = tokenKey;
            _tokenSecret = tokenSecret;
            _integrationKey = integrationKey;
            _integrationSecret = integrationSecret;
        }

        /// <summary>
        /// The NetSuite version.
        /// </summary>
        public NsVersion Version
        {
            get { return _version; }
            set { _version = value; }
        }

        /// <summary>
        /// The NetSuite version as a string.
        /// </summary>
        public string VersionString => _version.ToStringValue();

        /// <summary>
        /// The NetSuite account ID.
        /// </summary>
        public string Account
        {
            get { return _account; }
            set { _account = value; }
        }

        /// <summary>
        /// The NetSuite consumer key when creating custom applications.
        /// </summary>
        public string ConsumerKey
        {
            get { return _consumerKey; }
            set { _consumerKey = value; }
        }

        /// <summary>
        /// The NetSuite private key when creating custom applications.
        /// </summary>
        public string SharedSecret
        {
            get { return _sharedSecret; }
            set { _sharedSecret = value; }
        }

        /// <summary>
        /// The NetSuite token key when creating custom applications.
        /// </summary>
        public string TokenKey
        {
            get { return _tokenKey; }
            set { _tokenKey = value; }
        }

        /// <summary>
        /// The NetSuite token secret when creating custom applications.
        /// </summary>
        public string TokenSecret
        {
            get { return _tokenSecret; }
            set { _tokenSecret = value; }
        }


        /// <summary>
        /// The NetSuite integration key when creating custom applications.
        /// </summary>
        public string IntegrationKey
        {
            get { return _integrationKey; }
            set { _integrationKey = value; }
        }

        /// <summary>
        /// The NetSuite integration secret when creating custom applications.
        /// </summary>
        public string IntegrationSecret
        {
            get { return _integrationSecret; }
            set { _integrationSecret = value; }
        }

        /// <summary>
        /// If the instance was created with an Renlerio NetSuite Integrator, its URL.
        /// </summary>
        public string ConfiguratorRootUrl
        {
            get { return _configuratorUrl; }
            // A trailing slash is removed so callers can append paths with their own separator. A
            // null value is passed straight to TrimSlash.
            set { _configuratorUrl = value.TrimSlash(); }
        }

        /// <summary>
        /// If true, designates the credentials are for a sandbox account.
        /// </summary>
        public bool IsSandbox
        {
            get { return _isSandbox; }
            set { _isSandbox = value; }
        }

        /// <summary>
        /// If true, designates the credentials are for a beta account.
        /// </summary>
        public bool IsBeta
        {
            get { return _isBeta; }
            set { _isBeta = value; }
        }

        /// <summary>
        /// The role ID associated with the NetSuite instance (see Setup > Company > Setup Users > Manage Roles).
        /// </summary>
        public string RoleId
        {
            get { return _roleId; }
            set { _roleId = value; }
        }

        /// <summary>
        /// Credentials (if any) to use in connecting to a proxy server.
        /// </summary>
        [XmlIgnore]
        public ProxyCredential ProxyCredential { get; set; }

        /// <summary>
        /// Gets/sets the service credentials.
        /// </summary>
        [XmlIgnore]
        public NetworkCredential ServiceCredential
        {
            // A new object is built on each read from the private email and password fields. Those
            // fields are only reachable through this property and the constructors.
            get { return new NetworkCredential(_userEmail, _password); }
            set
            {
                // A null value throws NullReferenceException because there is no null check.
                _userEmail = value.UserName;
                _password = value.Password;
            }
        }


        #region ICloneable, INetSuiteIdentifier explicit implementations

        /// <summary>
        /// These explicit interface members expose read-only views. INetSuiteIdentifier callers
        /// cannot change the identifier through the interface.
        /// </summary>
        NsVersion INetSuiteIdentifier.Version
        {
            get { return _version; }
        }

        string INetSuiteIdentifier.VersionString
        {
            get { return VersionString; }
        }

        string INetSuiteIdentifier.Account
        {
            get { return _account; }
        }

        string INetSuiteIdentifier.ConsumerKey
        {
            get { return _consumerKey; }
        }

        string INetSuiteIdentifier.SharedSecret
        {
            get { return _sharedSecret; }
        }

        string INetSuiteIdentifier.ConfiguratorRootUrl
        {
            get { return ConfiguratorRootUrl; }
        }

        NetworkCredential INetSuiteIdentifier.ProxyServerCredentials
        {
            // ProxyCredential is returned as a NetworkCredential, so ProxyCredential must convert
            // to NetworkCredential.
            get { return ProxyCredential; }
        }

        NetworkCredential INetSuiteIdentifier.ServiceCredentials
        {
            // This goes through the property, so each call returns a new NetworkCredential.
            get { return ServiceCredential; }
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public NetSuiteIdentifier Clone()
        {
            // All thirteen constructor values are copied, and then the URL and proxy credential
            // are set separately. ProxyCredential is a reference copy, so the clone shares the
            // same proxy credential object.
            return new NetSuiteIdentifier(_version, _account, _userEmail, _password, _consumerKey, _sharedSecret, _isSandbox, _isBeta, _roleId, _tokenKey, _tokenSecret, _integrationKey, _integrationSecret)
            {
                ConfiguratorRootUrl = ConfiguratorRootUrl,
                ProxyCredential = ProxyCredential
            };
        }

        #endregion
    }
}
