/*
 * Describes a publish target as an XML-serializable object: Renlerio database credentials kept in
 * one DatabaseCredentials instance that the database properties read and write through, an
 * optional integration object, one or more web folders joined by '|', and publisher-service
 * settings. Validate checks configuration only, without contacting anything, and returns
 * ValidateResult flags with a message. IsTargetAvailable and the IsEach methods touch the file
 * system and SQL Server and report TargetAvailableResult objects. Each TargetAvailableResult keeps
 * a flag set plus one message slot per flag bit, and Combine merges several results by ORing their
 * flags and copying their messages into the matching slots. GetTargetSiteDestination produces a
 * detached copy that cannot be saved, optionally pointed at a redirected database.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Text;
using Microsoft.Data.SqlClient;
using System.Collections.Generic;
using Renlerio.Common;
using Renlerio.Common.DataAccess;
using Renlerio.RegexLib.Common;
using Renlerio.Common.Utility;
using Renlerio.Common.Reflection;
using Renlerio.Core.Network;
using Renlerio.Core.Utility;
using Renlerio.Core.Utility.Xml;
using Renlerio.Core.Mpc.DataAccess;
using System.Data.Common;
using System.Security.Principal;
using Renlerio.MPC.Common.Integration.MSCrm;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MPC.Common.Integration.MSAx;
using Renlerio.MPC.Common.Integration.NetSuite;
using Renlerio.MPC.Common.Integration.Salesforce;

#pragma warning disable 1591

namespace Renlerio.MPC.Common.Integration
{
    /// <summary>
    /// Serialized with targetSite as the root element; properties marked XmlIgnore, and get-only
    /// properties such as RequiresCredentialPrompt and TargetType, are not written to the
    /// .targetsite file.
    /// </summary>
    [XmlRoot("targetSite")]
    public class TargetSite
    {
        #region Constants
        /// <summary>
        /// Written to the version attribute through the Version property; whatever value the file
        /// holds, reading the property back still yields this constant.
        /// </summary>
        private const string TargetSiteVersion = "2.0";
        public const string DefaultExt = ".targetsite";
        /// <summary>
        /// These bounds are applied only by the CommandTimeout setter; the constructors store their
        /// timeout argument without this range.
        /// </summary>
        public const int MinCommandTimeout = 0;
        public const int MaxCommandTimeout = 3600;
        #endregion

        #region Fields

        private string _name;
        private string _webExpPath;
        /// <summary>
        /// Single credentials object behind DatabaseServer, DatabaseName, DatabaseUserName and
        /// DatabasePassword, so deserializing those elements fills it in place; it is never
        /// replaced, and callers get copies through CopyDatabaseCredentials.
        /// </summary>
        private readonly DatabaseCredentials _dbCreds;
        private int _commandTimeout;
        /// <summary>
        /// True for sites built by the constructors; GetTargetSiteDestination clears it on its
        /// clones, and nothing else in the class changes it.
        /// </summary>
        private bool _allowSave = true;

        #endregion

        #region Class Enums
        /// <summary>
        /// Stored in the PublishConfirmation element; the constructor defaults it to AutoPublish.
        /// The second EnumDisplay argument matches each member's position.
        /// </summary>
        public enum PublishConfirmationType
        {
            [EnumDisplay( "Always prompt", 0 )] Always,
            [EnumDisplay( "Never prompt", 1 )] Never,
            [EnumDisplay( "Prompt for auto-publish", 2 )] AutoPublish
        }

        /// <summary>
        /// Flag bits, so Validate can OR several failures together; getValidateResultString turns
        /// each set bit into one sentence of the message.
        /// </summary>
        [Flags]
        public enum ValidateResult
        {
            Success = 0x00,
            InvalidConfiguratorUrl = 0x01,
            InvalidDatabaseCredentials = 0x02,
            InvalidCrmIdentifier = 0x04,
            InvalidCrmUrl = 0x08,
            InvalidPublisherServiceUrl = 0x10,
            MissingNotificationInfo = 0x20
        }

        /// <summary>
        /// Each failure is its own bit from 0x01 to 0x80, eight in all, which lets
        /// TargetAvailableResult map a bit to one of its eight message slots; Success is zero, the
        /// absence of every bit.
        /// </summary>
        [Flags]
        public enum TargetAvailableStatus
        {
            Success = 0x00,
            InvalidWebFolder = 0x01,
            InvalidDbServer = 0x02,
            InvalidDbName = 0x04,
            InvalidWebConfig = 0x08,
            UpgradeDesignCenter = 0x10,
            UpgradeWebsite = 0x20,
            InvalidBinFolder = 0x40,
            MissingAssembly = 0x80
        }

        /// <summary>
        /// Outcome of an availability check: a flag set plus a message array indexed by bit
        /// position. A single-failure result carries one bit and one message; Combine builds
        /// results with several bits. Instances are created only inside this assembly, apart from
        /// the shared Success instance.
        /// </summary>
        public class TargetAvailableResult
        {
            /// <summary>
            /// Size of the message array, one slot per nonzero TargetAvailableStatus bit.
            /// </summary>
            private const int MaxStatusCnt = 8;
            internal const string ErrorMissingWebFolder = "Missing web folder";
            internal const string ErrorWebFolderDoesntExist = "Web folder doesn't exist";
            internal const string ErrorMissingWebConfigVersion = "Missing version information in web.config";
            internal const string ErrorCannotLocateWebConfig = "Cannot locate web.config file";
            internal const string ErrorMissingDbServer = "Missing Renlerio database server";
            internal const string ErrorMissingDb = "Missing Renlerio database";
            internal const string ErrorCannotLocateDbServer = "Cannot locate the Renlerio database server";
            internal const string ErrorCannotOpenDb = "Cannot connect to the Renlerio database";
            internal const string ErrorUpgradeDesignCenter = "The target website is newer than the Design Center.  You must upgrade your Design Center to publish.";
            internal const string ErrorUpgradeTargetSite = "The target website is older than the Design Center.  You must upgrade your website to publish.";
            internal const string ErrorMissingBinFolder = "The \\bin folder for the target website is missing.";
            internal const string ErrorMissingAssembly = "The assembly for the target website is missing.";

            /// <summary>
            /// Shared success instance; Combine and IsTargetAvailable return it instead of building
            /// new objects, and Combine recognizes it by reference, so it never carries messages.
            /// </summary>
            public static TargetAvailableResult Success = new TargetAvailableResult(TargetAvailableStatus.Success);

            public TargetAvailableStatus Status
            {
                get;
                private set;
            }

            /// <summary>
            /// Slot i holds the message for the status bit 1 &lt;&lt; i; slots for bits that were
            /// never set stay null.
            /// </summary>
            private readonly string[] _errorMsg = new string[MaxStatusCnt];

            private TargetAvailableResult(TargetAvailableStatus status)
            {
                Status = status;
            }

            /// <summary>
            /// Expects a status with exactly one bit; if several bits are passed, the message lands
            /// in the slot of the lowest set bit.
            /// </summary>
            internal TargetAvailableResult(TargetAvailableStatus singleStatus, string errorMsg)
            {
                Status = singleStatus;
                SetErrorMsg(singleStatus, errorMsg);
            }


            internal string GetSingleErrorMsg()
            {
                return GetSingleErrorMsg(Status);
            }

            /// <summary>
            /// Reads the slot of the lowest set bit of the given status; for example
            /// InvalidWebConfig (0x08) reads slot 3. A bit with no stored message yields null.
            /// </summary>
            public string GetSingleErrorMsg(TargetAvailableStatus status)
            {
                return _errorMsg[getStatusIndex((int)status)];
            }

            internal void SetErrorMsg(TargetAvailableStatus singleStatus, string errorMsg)
            {
                _errorMsg[getStatusIndex((int)singleStatus)] = errorMsg;
            }

            /// <summary>
            /// Joins every non-empty slot in bit order with '. ' between them, so a result
            /// combining InvalidDbServer and InvalidWebConfig lists the server message before the
            /// web.config message.
            /// </summary>
            public string GetErrorMessages()
            {
                if (Status == TargetAvailableStatus.Success)
                    return "Valid target site:  Success";

                var msgs = new DelimitedString(". ");
                foreach (var msg in _errorMsg)
                {
                    msgs.AppendIfTrue(!string.IsNullOrEmpty(msg), msg);
                }
                
                return msgs.ToString();
            }

            /// <summary>
            /// True only when every bit of testStatus is set, while HasStatusIn needs just one.
            /// With Status 0x0A, testing 0x0A or 0x02 is true here; testing 0x0B is false here but
            /// true for HasStatusIn.
            /// </summary>
            public bool HasStatus(TargetAvailableStatus testStatus)
            {
                return targetAvailableHas(Status, testStatus);
            }

            public bool HasStatusIn(TargetAvailableStatus testStatus)
            {
                return targetAvailableHasOneOf(Status, testStatus);
            }

            /// <summary>
            /// ORs all statuses first and returns the shared Success when nothing failed. Otherwise
            /// each input copies its message into the slot of its lowest set bit, so two inputs
            /// with the same status, such as two missing web folders, leave one message, the later
            /// input's. An input that is itself combined adds all its bits to the status but only
            /// the message for its lowest bit.
            /// </summary>
            internal static TargetAvailableResult Combine(params TargetAvailableResult[] results)
            {
                var status = TargetAvailableStatus.Success;
                foreach (var result in results)
                    status |= result.Status;

                if (status == TargetAvailableStatus.Success)
                    return Success;

                var msgResults = new TargetAvailableResult(status);
                foreach (var result in results)
                {
                    // Skipping the shared Success matters because its zero status has no set bit,
                    // so looking up its message would index slot -1 and throw.
                    if (!ReferenceEquals(result, Success))
                        msgResults.SetErrorMsg(result.Status, result.GetSingleErrorMsg());
                }

                return msgResults;
            }

            /// <summary>
            /// Builds the text stored under InvalidWebConfig when the web.config version element
            /// holds a value other than the expected one.
            /// </summary>
            internal static string GetErrorInvalidWebConfigVersion(string invalidVersion, string expectedVersion)
            {
                return string.Format("Invalid web.config version: {0} (must be upgraded to {1})", invalidVersion,
                    expectedVersion);
            }

            internal static string GetErrorParsingWebConfig(Exception er)
            {
                return "Unexpected error parsing web.config: " + er.Message;
            }

            /// <summary>
            /// Gets the integration cannot open server.
            /// </summary>
            /// <param name="integrationFriendlyName">Name of the integration friendly.  Examples:  Microsoft Dynamics CRM, NAV, Salesforce, Navigator
            ///  </param>
            internal static string GetErrorCannotOpenIntegrationDbServer(string integrationFriendlyName)
            {
                // Includes the Windows account of the current process, so the message shows which
                // identity the connection was attempted under; the leading space separates it when
                // appended to other text.
                return string.Format(
                    " Unable to connect to the {0} database server as {1}.",
                    integrationFriendlyName,
                    WindowsIdentity.GetCurrent().Name);
            }

            internal static string GetErrorMissingIntegrationDbServer(string integrationFriendlyName)
            {
                return string.Format("Missing {0} database server information", integrationFriendlyName);
            }

            /// <summary>
            /// Same pattern for a database name, again reporting the current process's Windows
            /// account.
            /// </summary>
            internal static string GetErrorCannotOpenIntegrationDb(string attemptedDbName)
            {
                var str = new StringBuilder();
                str.AppendFormat(" Unable to connect to the {0} database as {1}", attemptedDbName, WindowsIdentity.GetCurrent().Name);
                return str.ToString();
            }

            private static bool targetAvailableHas(TargetAvailableStatus testing, TargetAvailableStatus value)
            {
                int val = (int)value;
                return ((int)testing & val) == val;
            }

            private static bool targetAvailableHasOneOf(TargetAvailableStatus testing, TargetAvailableStatus value)
            {
                int val = (int)value;
                return ((int)testing & val) != 0;
            }

            /// <summary>
            /// Returns the index of the lowest set bit by testing 1, 2, 4 and so on in turn; for
            /// InvalidDbName (0x04) the tests against 1 and 2 fail and index 2 is returned. A zero
            /// value has no set bit and yields -1.
            /// </summary>
            private static int getStatusIndex(int x)
            {
                int i = 0;
                Int32 pos = 1;

                while (i <= MaxStatusCnt)
                {
                    if ((x & pos) == pos)
                        return i;
                    i++;
                    pos <<= 1;
                }

                return -1;
            }
        }
        #endregion

        #region CTOR

        /// <summary>
        /// Every constructor runs through here. Publish confirmation starts at AutoPublish and
        /// IntegrationPrompt at false, and the timeout is stored exactly as given, without the
        /// CommandTimeout range.
        /// </summary>
        private TargetSite(DatabaseCredentials dbCreds, TargetSiteIntegrationBase integration, int commandTimeout, bool validateIntegrationFields = false, bool usesPublisherService = false, string publisherServiceUrl = null, string[] notificationRecipients = null)
        {
            PublishConfirmation = PublishConfirmationType.AutoPublish;
            IntegrationPrompt = false;
            ValidateIntegrationFields = validateIntegrationFields;
            _dbCreds = dbCreds;
            Integration = integration;
            _commandTimeout = commandTimeout;
            UsesPublisherService = usesPublisherService;
            PublisherServiceUrl = publisherServiceUrl;
            // The recipient list is copied into a new array so later changes to the caller's array
            // do not reach this site; a null list stays null.
            if ( notificationRecipients != null )
            {
                var size = notificationRecipients.Length;
                NotificationRecipients = new string[size];
                Array.Copy(notificationRecipients, NotificationRecipients, size);
            }
        }

        /// <summary>
        ///     The parameterless (default) constructor is required for deserialization (from the serializer).
        /// </summary>
        public TargetSite()
            : this(new DatabaseCredentials(), null, RuntimeGlobals.DefaultCommandTimeout)
        {
        }

        /// <summary>
        /// Sets only the name; Name is XmlIgnore, so a deserialized site has no name until the
        /// internal Name setter assigns one.
        /// </summary>
        public TargetSite(string name)
            : this()
        {
            _name = name;
        }

        #endregion


        /// <summary>
        /// Gets or sets the version.  This attribute gets serialized to the .targetsite file
        /// so it can be checked upon deserialization to ensure the proper version is being compared.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        [XmlAttribute("version")]
        public string Version
        {
            get
            {
                return TargetSiteVersion;
            }
            set
            {
                // not doing anything with this property because we simply set it to the constant version
            }
        }

        [XmlAttribute("usesPublisherService")]
        public bool UsesPublisherService { get; set; }

        [XmlIgnore]
        public string Name
        {
            get
            {
                return _name;
            }
            internal set
            {
                _name = value;
            }
        }

        [XmlIgnore]
        public bool AllowSave
        {
            get
            {
                return _allowSave;
            }

            private set
            {
                _allowSave = value;
            }
        }

        /// <summary>
        /// StatusUrl and JwtBearerToken are runtime-only values: they are not saved to the file and
        /// GetTargetSiteDestination does not carry them to its clones.
        /// </summary>
        [XmlIgnore]
        public string StatusUrl { get; set; }

        [XmlIgnore]
        public string JwtBearerToken { get; set; }

        #region Methods

        /// <summary>
        /// Current name plus .targetsite; a null name gives just the extension.
        /// </summary>
        public string GetFileName()
        {
            return _name + DefaultExt;
        }

        /// <summary>
        /// Clones the target site and resets the Published and Last Published dates.
        /// This is used to help determine whether or not a station needs to be synchronized with a destination possibly with redirection DB.
        /// </summary>
        public TargetSite GetTargetSiteDestination()
        {
            TargetSite siteClone;

            // Redirection applies only when an integration exists, supports it, and
            // Data.IsConfigDatabase recognizes the stored database; the integration then reports
            // the destination server and database, which replace those values in a copy of the
            // credentials, leaving this site's own credentials unchanged.
            if (Integration != null && Integration.SupportsDatabaseRedirection && Data.IsConfigDatabase(_dbCreds.Database))
            {
                string destServer;
                string destDb;

                Integration.RetrieveTargetDatabaseInfo(_dbCreds, _commandTimeout, out destServer, out destDb);
                var dbCreds = CopyDatabaseCredentials();
                dbCreds.Server = destServer;
                dbCreds.Database = destDb;

                siteClone = new TargetSite(dbCreds, CopyTargetSiteIntegration(), _commandTimeout, ValidateIntegrationFields, UsesPublisherService, PublisherServiceUrl, NotificationRecipients);
            }
            else
            {
                siteClone = new TargetSite(CopyDatabaseCredentials(), CopyTargetSiteIntegration(), _commandTimeout, ValidateIntegrationFields, UsesPublisherService, PublisherServiceUrl, NotificationRecipients);
            }

            // The proxy credential gets a new object, so changing the clone's proxy leaves this
            // site's untouched.
            if (ProxyCredential != null)
                siteClone.ProxyCredential = new ProxyCredential
                    {
                        ProxyUserName = ProxyCredential.ProxyUserName,
                        ProxyPassword = ProxyCredential.ProxyPassword
                    };
            // The clone cannot be saved and keeps the name and web paths; publish confirmation,
            // integration prompt, status URL, token and publisher-service authentication values
            // are not copied, so they take the constructor defaults or stay unset.
            siteClone.AllowSave = false;
            siteClone.Name = _name;
            siteClone.WebConfiguratorRootPath = _webExpPath;

            return siteClone;
        }

        internal static string GetTargetSiteFileName(string name)
        {
            return name + DefaultExt;
        }

        /// <summary>
        /// Copies the database credentials.
        /// This is important for code that needs to update an EXP database's configuration table yet doesn't want the passed in information to change.
        /// The pubisher routines use MSCrmConfigureData.TargetSiteInfo but do not want the published info to be reflected in that target site.
        /// </summary>
        public DatabaseCredentials CopyDatabaseCredentials()
        {
            return _dbCreds.Clone();
        }

        public TargetSiteIntegrationBase CopyTargetSiteIntegration()
        {
            return Integration == null ? null : Integration.Clone();
        }

        /// <summary>
        /// Each call builds a new connection info around a fresh credentials copy and the current
        /// timeout.
        /// </summary>
        public DataConnectionInfo GetDataConnectionInfo()
        {
            return new DataConnectionInfo(CopyDatabaseCredentials(), CommandTimeout);
        }
        #endregion

        #region XML Serialized Properties

        /// <summary>
        /// The class of this object decides TargetType and Targets; null means the site has no
        /// integration.
        /// </summary>
        [XmlElement("integration")]
        public TargetSiteIntegrationBase Integration { get; set; }

        /// <summary>
        /// This property and the three that follow have no storage of their own: they read and
        /// write the shared credentials object, so every change is seen by the copy methods,
        /// Validate and the availability checks.
        /// </summary>
        [XmlElement("dbServer")]
        public string DatabaseServer
        {
            get
            {
                return _dbCreds.Server;
            }
            set
            {
                _dbCreds.Server = value;
            }
        }

        [XmlElement("dbName")]
        public string DatabaseName
        {
            get
            {
                return _dbCreds.Database;
            }
            set
            {
                _dbCreds.Database = value;
            }
        }

        /// <summary>
        /// When accessing this Configurator's database, this user id will be used.
        /// </summary>
        [XmlElement("dbUserId")]
        public string DatabaseUserName
        {
            get
            {
                return _dbCreds.UserName;
            }
            set
            {
                _dbCreds.UserName = value;
            }
        }

        /// <summary>
        ///     The account password to use to access the Configurator's database.
        /// </summary>
        [XmlElement("dbPassword")]
        public string DatabasePassword
        {
            get
            {
                return _dbCreds.Password;
            }
            set
            {
                _dbCreds.Password = value;
            }
        }

        /// <summary>
        /// The Proxy credential to use when connecting to a web-based CRM server.
        /// </summary>
        [XmlElement("proxyCredential")]
        public ProxyCredential ProxyCredential
        {
            get;
            set;
        }

        [XmlElement("webConfiguratorRootPath")]
        public string WebConfiguratorRootPath
        {
            get
            {
                return _webExpPath;
            }
            set
            {
                _webExpPath = value;
            }
        }

        /// <summary>
        /// The setter passes the value through ToRange with MinCommandTimeout and
        /// MaxCommandTimeout, so a deserialized commandTimeout element is held to 0 through 3600
        /// seconds; values given to the constructors skip this step.
        /// </summary>
        [XmlElement("commandTimeout")]
        public int CommandTimeout
        {
            get
            {
                return _commandTimeout;
            }
            set
            {
                _commandTimeout = value.ToRange(MinCommandTimeout, MaxCommandTimeout);
            }
        }

        [XmlElement("PublishConfirmation")]
        public PublishConfirmationType PublishConfirmation { get; set; }

        [XmlElement("integrationPrompt")]
        public bool IntegrationPrompt { get; set; }

        /// <summary>
        /// True when IntegrationPrompt is set, or when the site uses the publisher service with a
        /// CRM integration that is online or internet-facing; a CRM site with IntegrationPrompt
        /// false therefore prompts only if UsesPublisherService is true and one of those two flags
        /// holds.
        /// </summary>
        public bool RequiresCredentialPrompt
        {
            get
            {
                var mscrmIntegration = Integration as MSCrmIntegration;
                return IntegrationPrompt ||
                       (UsesPublisherService && mscrmIntegration != null && (mscrmIntegration.IsCrmOnline || mscrmIntegration.IsInternetFacing));
            }
        }

        [XmlElement("validateIntegrationFields")]
        public bool ValidateIntegrationFields { get; set; }

        [XmlArray("notificationRecipients")]
        [XmlArrayItem("notificationRecipient", typeof(string))]
        public string[] NotificationRecipients { get; set; }

        [XmlElement("publisherServiceUrl")]
        public string PublisherServiceUrl { get; set; }

        /// <summary>
        /// Compares the runtime class of Integration with the requested kind; None, and any value
        /// not listed, matches only a site with no integration.
        /// </summary>
        public bool Targets(HostIntegrationType integration)
        {
            switch (integration)
            {
                case HostIntegrationType.MSCrm:
                    return Integration is MSCrmIntegration;
                case HostIntegrationType.MSNav:
                    return Integration is MSNavIntegration;
                case HostIntegrationType.MSAx:
                    return Integration is MSAxIntegration;
                case HostIntegrationType.NetSuite:
                    return Integration is NetSuiteIntegration;
                case HostIntegrationType.Salesforce:
                    return Integration is SalesforceIntegration;
                case HostIntegrationType.None:
                default:
                    return Integration == null;
            }
        }

        /// <summary>
        /// The classes are tested in a fixed order; an integration of none of these classes, or a
        /// null one, reports None.
        /// </summary>
        public HostIntegrationType TargetType
        {
            get
            {
                return Integration is MSCrmIntegration ? HostIntegrationType.MSCrm
                       : Integration is MSNavIntegration ? HostIntegrationType.MSNav
                       : Integration is MSAxIntegration ? HostIntegrationType.MSAx
                       : Integration is NetSuiteIntegration ? HostIntegrationType.NetSuite
                       : Integration is SalesforceIntegration ? HostIntegrationType.Salesforce
                       : HostIntegrationType.None;
            }
        }

        /// <summary>
        /// The publisher-service authentication values are held only in memory and are never
        /// written to the .targetsite file.
        /// </summary>
        [XmlIgnore]
        public bool PubServiceUsesBasicAuth { get; set; }

        [XmlIgnore]
        public string PubServiceBasicAuthUserName { get; set; }

        [XmlIgnore]
        public string PubServiceBasicAuthPassword { get; set; }

        [XmlIgnore]
        public string PubServiceOAuthAccessToken { get; set; }
        #endregion XML Serialized Properties

        #region Validation
        /// <summary>
        /// Reports whether the credentials use integrated Windows security instead of a user name
        /// and password.
        /// </summary>
        public bool UseWindowsAuth()
        {
            return _dbCreds.IntegratedSecurity;
        }


        /// <summary>
        /// A publisher-service site is judged solely by its service URL; otherwise the database
        /// credentials and the integration's own Validate flags are checked, and the resulting
        /// flags are ORed together.
        /// </summary>
        public ValidateResult Validate(out string validationMessage)
        {
            var result = ValidateResult.Success;

            if (UsesPublisherService)
            {
                if (!isValidUrl(PublisherServiceUrl))
                    result |= ValidateResult.InvalidPublisherServiceUrl;
            }
            else
            {
                if (!_dbCreds.IsValid) result |= ValidateResult.InvalidDatabaseCredentials;
                if (Integration != null) result |= Integration.Validate();
            }

            // The message always matches the returned flags, including the success text when no
            // bit is set.
            validationMessage = getValidateResultString(result);

            return result;
        }

        public TargetAvailableResult IsTargetAvailable()
        {
            return IsTargetAvailable(null);
        }

        /// <summary>
        /// Determines whether the specified target exists.
        /// </summary>
        /// <param name="priorWebResults">Any Targets associated - inaccessible web checks will not be revisited</param>
        public TargetAvailableResult IsTargetAvailable(IEnumerable<TargetAvailableResult> priorWebResults)
        {
            // When prior per-path results are given, web folders are not examined again; an empty
            // prior list combines to Success, unlike validateWebPath, which reports a missing web
            // folder when no path is configured.
            var webResult = priorWebResults == null ? validateWebPath() : TargetAvailableResult.Combine(priorWebResults.ToArray());
            // The database is checked even when the web check already failed, so both kinds of
            // failure can appear in one result.
            var dbResult = validateDatabase();
            // Always Success, so it adds no bits to the combination.
            var targetResult = TargetAvailableResult.Success;
            var fullResult = TargetAvailableResult.Combine(webResult, dbResult, targetResult);

            return fullResult.Status == TargetAvailableStatus.Success ? TargetAvailableResult.Success : fullResult;
        }

        /// <summary>
        /// Determines whether targets configured as web each exist.
        /// </summary>
        /// <returns>A TargetAvailableResult for each configured web target.</returns>
        public IEnumerable<TargetAvailableResult> IsEachWebTargetAvailable()
        {
            // The LINQ query is deferred: every enumeration checks the folders again, yielding one
            // result per configured path in the stored order.
            var result = from string webPath in GetRenlerioWebConfiguratorPaths()
                         select validateSingleWebPath(webPath);
            
            return result;
        }

        /// <summary>
        /// Splits the stored root path on '|', so "C:\a|C:\b" gives two paths; empty segments are
        /// kept and later fail the directory check, and an empty or null value gives an empty list.
        /// </summary>
        public IList<string> GetRenlerioWebConfiguratorPaths()
        {
            var webPaths = new List<string>();
            if (!string.IsNullOrEmpty(WebConfiguratorRootPath))
                webPaths.AddRange(WebConfiguratorRootPath.Split('|'));

            return webPaths;
        }

        private TargetAvailableResult validateWebPath()
        {
            var webResults = new List<TargetAvailableResult>();
            var webPaths = GetRenlerioWebConfiguratorPaths();
            // No configured path is reported as InvalidWebFolder before any folder is examined.
            if (webPaths.Count == 0)
                return new TargetAvailableResult(TargetAvailableStatus.InvalidWebFolder, TargetAvailableResult.ErrorMissingWebFolder);


            foreach (var webPath in webPaths)
                webResults.Add(validateSingleWebPath(webPath));

            var webResult = TargetAvailableResult.Combine(webResults.ToArray());
            
            return webResult;
        }

        private TargetAvailableResult validateSingleWebPath(string webPath)
        {
            // Environment variables such as %SystemDrive% in the stored path are expanded before
            // the folder check.
            var expPath = Environment.ExpandEnvironmentVariables(webPath);

            if (!Directory.Exists(expPath))
                return new TargetAvailableResult(TargetAvailableStatus.InvalidWebFolder, TargetAvailableResult.ErrorWebFolderDoesntExist);

            // An existing folder passes only if its own web.config, or its parent's, carries the
            // expected version.
            var resultWeb = validateWebConfigVersion(expPath);

            return resultWeb;
        }

        /// <summary>
        /// Every failure here, whether a missing file, a missing or different version element, or a
        /// parse error, is reported under the single InvalidWebConfig bit, and only the message
        /// tells them apart; exceptions raised while reading the file are caught and turned into
        /// that message.
        /// </summary>
        private static TargetAvailableResult validateWebConfigVersion(string path)
        {
            var result = TargetAvailableResult.Success;
            string errorMessage = null;
            var webConfigFile = Path.Combine(path, "web.config");
            var webConfigFileExists = File.Exists(webConfigFile);
            if (!webConfigFileExists)
            {
                // Falls back to the parent folder, so for C:\sites\app\web the file
                // C:\sites\app\web.config is used when the folder itself has none.
                webConfigFile = Path.Combine(Path.GetDirectoryName(path), "web.config");
                webConfigFileExists = File.Exists(webConfigFile);
            }
            if (webConfigFileExists)
            {
                try
                {
                    var navigator = XmlCommon.GetNavigatorFromFile(webConfigFile);
                    // The version is the text of the configuration/Renlerio/metadata/version
                    // element and must equal a fixed string exactly; no numeric comparison happens
                    // here, unlike compareVersion.
                    var versionNode = navigator.SelectSingleNode("/configuration/Renlerio/metadata/version");
                    if (versionNode != null)
                    {
                        if (versionNode.Value != "9.0.0.2")
                            errorMessage = TargetAvailableResult.GetErrorInvalidWebConfigVersion(versionNode.Value, "9.0.0.2");
                    }
                    else
                        errorMessage = TargetAvailableResult.ErrorMissingWebConfigVersion;
                }
                catch (Exception er)
                {
                    errorMessage = TargetAvailableResult.GetErrorParsingWebConfig(er);
                }
            }
            else
                errorMessage = TargetAvailableResult.ErrorCannotLocateWebConfig;

            if (errorMessage != null)
            {
                result = new TargetAvailableResult(TargetAvailableStatus.InvalidWebConfig, errorMessage);
            }

            return result;
        }

        /// <summary>
        /// Stops at the first failure, so at most one database bit is returned, checked in this
        /// order: missing server, missing database name, unreachable server, database that cannot
        /// be opened. Connection exceptions become these statuses and their details are not kept.
        /// </summary>
        private TargetAvailableResult validateDatabase()
        {
            if (string.IsNullOrEmpty(_dbCreds.Server))
                return new TargetAvailableResult(TargetAvailableStatus.InvalidDbServer, TargetAvailableResult.ErrorMissingDbServer);

            if (string.IsNullOrEmpty(_dbCreds.Database))
                return new TargetAvailableResult(TargetAvailableStatus.InvalidDbName, TargetAvailableResult.ErrorMissingDb);

            // Servers recognized by DataUtil.IsAzureDbServer skip the server-level connection test
            // and go straight to opening the database.
            if (!DataUtil.IsAzureDbServer(_dbCreds.Server))
            {
                using (var conn = new SqlConnection(_dbCreds.GetServerConnectionString()))
                {
                    try
                    {
                        conn.Open();
                    }
                    catch (Exception)
                    {
                        return new TargetAvailableResult(TargetAvailableStatus.InvalidDbServer, TargetAvailableResult.ErrorCannotLocateDbServer);
                    }
                }
            }

            // The using block disposes the connection right after the test open; no connection is
            // kept.
            using (var conn = new SqlConnection(_dbCreds.GetConnectionString()))
            {
                try
                {
                    conn.Open();
                }
                catch (Exception)
                {
                    return new TargetAvailableResult(TargetAvailableStatus.InvalidDbName, TargetAvailableResult.ErrorCannotOpenDb);
                }
            }
            
            return TargetAvailableResult.Success;
        }

        /// <summary>
        /// These three methods check the same assembly in folders named after each web path plus a
        /// suffix: the empty suffix checks the path itself, while ".federation" and ".sts" check,
        /// for C:\web\site, the folders C:\web\site.federation and C:\web\site.sts.
        /// </summary>
        public IEnumerable<TargetAvailableResult> IsEachRenlerioCommonVersionCurrent()
        {
            return assemblyValidationResults(string.Empty);
        }

        public IEnumerable<TargetAvailableResult> IsEachRenlerioCommonFederationVersionCurrent()
        {
            return assemblyValidationResults(".federation");
        }

        public IEnumerable<TargetAvailableResult> IsEachRenlerioCommonStsVersionCurrent()
        {
            return assemblyValidationResults(".sts");
        }

        private IEnumerable<TargetAvailableResult> assemblyValidationResults(string folderExt)
        {
            // Paths whose suffixed folder does not exist are dropped without any result, so the
            // returned sequence can be empty.
            var expReportPaths = from string webPath in GetRenlerioWebConfiguratorPaths()
                                 where Directory.Exists(webPath + folderExt)
                                 select webPath;

            // Deferred like IsEachWebTargetAvailable: folders and assemblies are checked again on
            // every enumeration.
            var result = from string webPath in expReportPaths select validateAssembliesVersion(webPath + folderExt);

            return result;
        }

        /// <summary>
        /// Looks for bin under the folder, then under its parent; with neither present it reports
        /// InvalidBinFolder, with bin but no Renlerio.Common.dll it reports MissingAssembly, and
        /// otherwise the file version decides.
        /// </summary>
        private TargetAvailableResult validateAssembliesVersion(string webPath)
        {
            var result = TargetAvailableResult.Success;

            var dllPath = Path.Combine(webPath, "bin");
            if (!Directory.Exists(dllPath))
            {
                dllPath = Path.Combine(Path.GetDirectoryName(webPath), "bin");
            }
            var dll = Path.Combine(dllPath, "Renlerio.Common.dll");

            if (Directory.Exists(dllPath))
            {
                result = File.Exists(dll) ? compareVersion(dll, result) : 
                    new TargetAvailableResult(TargetAvailableStatus.MissingAssembly,
                    TargetAvailableResult.ErrorMissingAssembly);
            }
            else
            {
                result = new TargetAvailableResult(TargetAvailableStatus.InvalidBinFolder,
                    TargetAvailableResult.ErrorMissingBinFolder);
            }
            return result;
        }

        private TargetAvailableResult compareVersion(string dll, TargetAvailableResult result)
        {
            var dcVersion = normalizeVersion(new Version("9.4.0"));
            // Reads the DLL into bytes and loads the assembly from them, then parses the value
            // GetFileVersion returns as a Version; a string that Version cannot parse throws out
            // of this method.
            var assemblyVersion = normalizeVersion(new Version(Assembly.Load(File.ReadAllBytes(dll)).GetFileVersion()));

            // is the site newer than the Design Center?
            if (assemblyVersion > dcVersion)
            {
                result = new TargetAvailableResult(TargetAvailableStatus.UpgradeDesignCenter,
                    TargetAvailableResult.ErrorUpgradeDesignCenter);
            }

            // is the Design Center newer than the site?
            if (assemblyVersion < dcVersion)
            {
                result = new TargetAvailableResult(TargetAvailableStatus.UpgradeWebsite,
                    TargetAvailableResult.ErrorUpgradeTargetSite);
            }
            return result;
        }
        #endregion

        #region Helpers

        private static System.Version normalizeVersion(System.Version v)
        {
            // Undefined build or revision parts count as 0 so "9.4.0" and "9.4.0.0" compare equal.
            return new System.Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
        }

        /// <summary>
        /// A null URL is invalid without running the pattern; otherwise RegFullUrl decides.
        /// </summary>
        private static bool isValidUrl(string url)
        {
            return url != null && new RegFullUrl().IsMatch(url);
        }

        /// <summary>
        /// Appends one sentence per set flag in a fixed order that is not bit order; for
        /// InvalidDatabaseCredentials with InvalidPublisherServiceUrl the text is the prefix, then
        /// the database sentence, then the service URL sentence.
        /// </summary>
        private string getValidateResultString(ValidateResult result)
        {
            if (result == ValidateResult.Success)
                return "Valid target site:  Success";
            var val = (int) result;

            var msg = new StringBuilder("Invalid target site: ");
            if ((val & (int)ValidateResult.InvalidConfiguratorUrl) != 0) msg.Append(" Configurator URL is not a valid URL.");
            if ((val & (int)ValidateResult.InvalidCrmUrl) != 0) msg.Append(" CRM URL is not a valid URL.");
            if ((val & (int)ValidateResult.InvalidDatabaseCredentials) != 0) msg.Append(" Specified Renlerio database information is not valid.");
            if ((val & (int)ValidateResult.InvalidCrmIdentifier) != 0) msg.Append(" Specified CRM identifier is not valid.");
            if ((val & (int)ValidateResult.InvalidPublisherServiceUrl) != 0) msg.Append(" Specified Publisher Service URL is not valid.");
            if ((val & (int)ValidateResult.MissingNotificationInfo) != 0) msg.Append(" No notification recipients are specified.");

            return msg.ToString();
        }
        #endregion Helper methods
    }
}
