using System;
using System.Net;
using Renlerio.Common.Diagnostics;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.Integration.MSNav;
using Renlerio.MSNav.Core.WebService;
using Renlerio.Core.Utility.Diagnostics;

namespace Renlerio.MSNav.Core.RenlerioServiceProxies
{
    /// <summary>
    /// This class is a wrapper for the Renlerio NAV middle tier web service on the specified server/instance.
    /// </summary>
    public sealed class IntegrationServiceProxy : IDisposable
    {
        // ---------------------------------------------------------------------
        // Class Members/Constructors
        // ---------------------------------------------------------------------
        private const string ServiceName = "RenlerioIntegrationService";
        /// <summary>
        /// Names passed to the service are limited to 240 characters.
        /// </summary>
        private const int MaxWebServiceNameLength = 240;      // from the WSDL's attribute specification
        /// <summary>
        /// Ten minutes, expressed in milliseconds (600 * 1000 = 600000), the unit SOAP client
        /// timeouts use.
        /// </summary>
        private const int DefaultTimeout_ms = 600 * 1000;     // from Renlerio.Integration.WSDL.
        private readonly NavContext           _navContext;
        private readonly RenlerioIntegrationService _svc;

        /// <summary>
        /// Reads through to the context on every access, so a null DiagLog on the context simply
        /// turns off all diagnostic output here; every call site uses ?. for that reason.
        /// </summary>
        private DiagLog DiagLog //< Address DiagLog from NavContext
        {
            get { return _navContext.DiagLog; }
        }

        /// <summary>
        /// Constructor providing an optional override for the middle tier's default service NT Authority credentials.
        /// <para>If credentialOverride is not specified, then default to NavIdentifier.ServiceCredential (if specified).</para>
        /// <para>If NavIdentifier.ServiceCredential is not specified, then default to system network default credentials.</para>
        /// </summary>
        /// <param name="navContext"></param>
        /// <param name="credentialOverride"></param>
        public IntegrationServiceProxy(NavContext navContext, NetworkCredential credentialOverride = null)
        {
            // The context supplies the log, the endpoint identifier and the OAuth token, so
            // nothing below can work without it; fail fast before any network setup.
            _navContext = navContext ?? throw new ArgumentNullException(nameof(navContext));

            // Verify OAuth login if online.

            navContext.CheckOnlineAuth();

            // Settup credentials

            var serviceCredential = string.IsNullOrEmpty(_navContext.NavIdentifier.ServiceCredential?.UserName)
                                        ? null
                                        : _navContext.NavIdentifier.ServiceCredential;
            // Precedence is explicit override, then a configured service credential with a
            // non-empty user name, then the process's default network credentials. A service
            // credential with a blank user name is treated as absent rather than sent as-is.
            var credentials = credentialOverride ?? serviceCredential ?? CredentialCache.DefaultNetworkCredentials;

            // Create web service endpoint

            _svc = new RenlerioIntegrationServiceWrapper(_navContext.OAuthHeaderToken)
                {
                    Url         = _navContext.NavIdentifier.GetWebServiceUrl(ServiceName, MSNavObjectType.Codeunit),
                    Credentials = credentials,
                    Timeout     = DefaultTimeout_ms
                };

            // The message is built inside a lambda so the string formatting, including the
            // credential dump, only runs when Http-level diagnostics are enabled.
            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => string.Format(
                          "IntegrationServiceProxy::.ctor()\r\n"
                        + "Url:         {0}\r\n"
                        + "NAV Context: {1}\r\n"
                        + "Credentials: {2}",
                          Diag.StringInfo(_svc.Url),
                          Diag.ObjectInfo(navContext, o => o.ToDebugString("             ")),
                          Diag.ObjectInfo(credentials, o => o.ToDebugString("             "))));
        }

        /// <summary>
        /// Internal implementation of web-service connection wrapper with OAuth header injection.
        /// </summary>
        private class RenlerioIntegrationServiceWrapper : RenlerioIntegrationService
        {
            /// <summary>
            /// Captured once at construction, so a token refreshed on the context later is not seen
            /// by this proxy; create a new proxy to pick it up.
            /// </summary>
            private readonly string _oauthHeaderToken;

            /// <summary>
            /// A null or empty token is accepted and means requests go out with only the
            /// Credentials set on the service.
            /// </summary>
            public RenlerioIntegrationServiceWrapper(string oauthHeaderToken)
            {
                _oauthHeaderToken = oauthHeaderToken;
            }

            /// <summary>
            /// Need to customize the web-service request to add the OAuth header token to each call.
            /// </summary>
            /// <param name="uri">Endpoint</param>
            /// <returns></returns>
            protected override WebRequest GetWebRequest(Uri uri)
            {
                // Every SOAP call creates its request through this override, so the header is
                // added to each call and not just the first one.
                var webRequest = base.GetWebRequest(uri);
                // Without a token no Authorization header is added, which leaves Windows
                // credentials to authenticate the call.
                if (!string.IsNullOrEmpty(_oauthHeaderToken))
                {
                    // The token string is sent exactly as stored, so it must already carry its
                    // scheme prefix (e.g. "Bearer ...").
                    webRequest.Headers.Add("Authorization", _oauthHeaderToken);
                }
                return webRequest;
            }
        }

        // -------------------------------------------------------------------------
        // Configuration Xml Management
        // -------------------------------------------------------------------------
        #region Definition Management

        /// <summary>
        /// Load the configuration XML for an arbitrary object type ID / object id. This is a raw
        /// inspection API i.e. it doesn't format the returned data or convert into an``EzrxConfig`` object.
        /// <para>You will need to format/convert the returned string using the load-discretized-definition APIs.</para>
        /// </summary>
        /// <param name="objectTypeId">Identifies the object type i.e. ``EzrxTableType.Config``, ``EzrxTableType.Integration``, etc.</param>
        /// <param name="objectId">The object's ID e.g. Item.No, or config record ID.</param>
        /// <returns>
        /// A String containing the xml definition, formatted for Note storage, if the record was found in NAV -- null otherwise.
        /// <para>Throws an exception if there are connectivity or web-service issues.</para>
        /// </returns>
        public string LoadConfigurationXml(MSNavEntityType objectTypeId, string objectId)
        {
            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => string.Format(
                          "IntegrationServiceProxy::LoadConfigurationXml()\r\n"
                        + "objectTypeId: {0}\r\n"
                        + "objectId:     {1}",
                          Diag.EnumInfo(objectTypeId),
                          Diag.StringInfo(objectId)));

            // Stays null unless the service returns a non-empty string, so a missing record and an
            // empty one look the same to callers.
            string configXml = null;
            try
            {
                // The service fills this through a ref parameter; it starts out empty so the value
                // is defined even if the service never writes it.
                string s = string.Empty;
                _svc.ReadConfig((int)objectTypeId, objectId, ref s);
                if (!string.IsNullOrEmpty(s))
                {
                    configXml = s;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and then rethrown, so callers can tell a failed read apart from
                // a record that does not exist.
                Log.WriteException(ex, $"Error reading configuration (type={(int)objectTypeId}, id={objectId})");
                throw;
            }

            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => "IntegrationServiceProxy::LoadConfigurationXml - returning\r\n"
                      + "configXml: " + Diag.StringInfo(configXml));

            return configXml;
        }

        /// <summary>
        /// Save a generic configuration XML record to the NAV table for this type.
        /// <para>The XML should conform to the WSDL XML schema for the configXml colum in the table.</para>
        /// </summary>
        /// <param name="objectTypeId">The object type to save.</param>
        /// <param name="objectId">The object's name or ID e.g. config table name, item no, etc.</param>
        /// <param name="configurationXml">The XML payload to save.</param>
        /// <param name="compressConfigurations">
        /// Optional setting to compress the configuration XML in storage i.e. Notes converted to Base64 encoded strings prior to storage.
        /// <para>Default setting is uncompressed (raw) XML storage.</para>
        /// </param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool SaveConfigurationXml(MSNavEntityType objectTypeId, string objectId, string configurationXml, bool compressConfigurations = false)
        {
            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => string.Format(
                          "IntegrationServiceProxy::SaveConfigurationXml()\r\n"
                        + "objectTypeId:           {0}\r\n"
                        + "objectId:               {1}\r\n"
                        + "compressConfigurations: {2}\r\n"
                        + "configurationXml:\r\n{3}",
                          Diag.EnumInfo(objectTypeId),
                          Diag.StringInfo(objectId),
                          Diag.ObjectInfo(compressConfigurations),
                          Diag.StringInfo(configurationXml)));

            #region Compress if so configured
            string xmlToStore;
            // Compression happens on the client; the service stores whatever string it receives,
            // compressed or not.
            if (compressConfigurations)
            {
                DiagLog?.WriteIf(Diag.Level.Http, "Calling CompressToBase64() to compress configuration XML (according to setting)");
                // The output string is only used when the result is OK; on any other result the
                // original XML is stored instead.
                var compressionResult = CompressionUtil.CompressToBase64(configurationXml, out string compressedConfig);
                // The ratio in the log is compressed over uncompressed length, e.g. 300 / 1200
                // gives 25.0%. An empty input XML divides by zero here, which yields a non-finite
                // double and does not throw.
                DiagLog?.WriteIf(
                    Diag.Level.Http,
                    () => compressedConfig == null
                              ? "Possible failure to compress configuration; result is null."
                              : $"Compressed configuration XML\r\n" +
                                $"compressed length:    {compressedConfig.Length,7}\r\n" +
                                $"uncompressed length:  {configurationXml.Length,7}\r\n" +
                                $"compressed/uncompressed:  {100.0*((double)compressedConfig.Length / (double)configurationXml.Length):0.0}%\r\n" +
                                "compressed data:\r\n" + compressedConfig);

                // Any result other than OK, including output that came out larger than the input,
                // falls back to saving the raw XML, so a save never fails because of compression.
                if (compressionResult == CompressionResult.OK)
                {
                    xmlToStore = compressedConfig;
                }
                else
                {
                    DiagLog?.WriteIf(Diag.Level.Http, "Compression failed or was larger than original content, saving original content instead.");
                    xmlToStore = configurationXml;
                }
            }
            else
            {
                DiagLog?.WriteIf(Diag.Level.Http, "Not compressing configuration XML (according to setting)");
                xmlToStore = configurationXml;
            }
            #endregion

            #region Save configuration XML to remote server via RenlerioIntegration web service
            bool success;
            try
            {
                // Success means only that the call returned without throwing; the service gives
                // back no status for a save.
                _svc.SaveConfig((int)objectTypeId, objectId, xmlToStore);
                success = true;
            }
            catch (Exception ex)
            {
                // The log records the uncompressed XML even when the compressed form was what got
                // sent, so the entry stays readable.
                Log.WriteException(ex, $"Configuration failed to save (type={(int)objectTypeId}, id={objectId}):\n\n" + (configurationXml ?? "(null)"));
                success = false;
            }
            #endregion

            #region DiagLog results of operation
            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => "IntegrationServiceProxy::SaveConfigurationXml - returning\r\n"
                      + "success: " + Diag.ObjectInfo(success));
            #endregion
            return success;
        }

        /// <summary>
        /// Delete an existing configuration i.e. a configuration table entry for the given object id.
        /// </summary>
        /// <param name="objectTypeId">The element type to delete e.g. Table Config, etc.</param>
        /// <param name="objectId">The table name or element ID, e.g. Item "K12345", etc.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool DeleteConfiguration(MSNavEntityType objectTypeId, string objectId)
        {
            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => string.Format(
                          "IntegrationServiceProxy::DeleteConfiguration()\r\n"
                        + "objectTypeId: {0}\r\n"
                        + "objectId:     {1}",
                          Diag.EnumInfo(objectTypeId),
                          Diag.StringInfo(objectId)));

            #region Delete configuration via RenlerioIntegration web service
            bool success;
            try
            {
                // As with saving, success means only that no exception was thrown; whether a
                // record actually existed is not reported.
                _svc.DeleteConfig((int)objectTypeId, objectId);
                success = true;
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, $"Failed to delete configuration (type={(int)objectTypeId}, id={objectId})");
                success = false;
            }
            #endregion

            #region DiagLog results of operation
            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => "IntegrationServiceProxy::DeleteConfiguration - returning\r\n"
                      + "success: " + Diag.ObjectInfo(success));
            #endregion
            return success;
        }
        #endregion


        // ---------------------------------------------------------------------
        // APIs
        // ---------------------------------------------------------------------
        #region Web API: Reservation Entry Management

        /// <summary>
        /// Create Reservation Entries between sales order line and prod. order line
        /// </summary>
        /// <param name="salesOrderNo">A sales order no.</param>
        /// <param name="salesLineNo">The sales order's line no.</param>
        /// <param name="prodOrderStatus">Prod. order status.</param>
        /// <param name="prodOrderNo">Prod. order no.</param>
        /// <param name="prodOrderLineNo">Prod. order line no.</param>
        /// <returns></returns>
        /// <exception cref="Exception">If remote/web-service error occurs.</exception>
        public bool CreateReservation(string salesOrderNo, int salesLineNo, WebService_ProdOrderStatus prodOrderStatus, string prodOrderNo, int prodOrderLineNo)
        {
            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => string.Format(
                          "IntegrationServiceProxy::CreateReservation()\r\n"
                        + "salesOrderNo:    {0}\r\n"
                        + "salesLineNo:     {1}\r\n"
                        + "prodOrderStatus: {2}\r\n"
                        + "prodOrderNo:     {3}\r\n"
                        + "prodOrderLineNo: {4}",
                          Diag.StringInfo(salesOrderNo), Diag.NumberInfo(salesLineNo), Diag.EnumInfo(prodOrderStatus), Diag.StringInfo(prodOrderNo), Diag.NumberInfo(prodOrderLineNo)));

            bool success;
            try
            {
                // Two kinds of failure are possible: the service returning false, and an
                // exception. Both end as false, but they are logged differently.
                success = _svc.CreateReservation(salesOrderNo, salesLineNo, (int)prodOrderStatus, prodOrderNo, prodOrderLineNo);
                if (!success)
                {
                    // A false return carries no reason from the server, so every key is logged to
                    // allow the call to be traced.
                    Log.WriteError($"Unknown error within NAV when creating Reservation Entries (salesOrderNo/Line={salesOrderNo}/{salesLineNo}, prodOrderStatus={prodOrderStatus}, prodOrderNo/Line={prodOrderNo}/{prodOrderLineNo})");
                }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, $"Failed to create Reservation Entries (salesOrderNo/Line={salesOrderNo}/{salesLineNo}, prodOrderStatus={prodOrderStatus}, prodOrderNo/Line={prodOrderNo}/{prodOrderLineNo})");
                success = false;
            }

            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => "IntegrationServiceProxy::CreateReservation - returning\r\n"
                      + "success: " + Diag.ObjectInfo(success));
            return success;
        }
        #endregion

        #region Web API: Recalc Prod. Order

        /// <summary>
        /// Recalculate the production order i.e. due/expiration date.
        /// </summary>
        /// <param name="prodOrderStatus">Order status.</param>
        /// <param name="prodOrderNo">Order number.</param>
        /// <param name="dueDate">Recalculated due date.</param>
        /// <returns>True if successful.</returns>
        /// <exception cref="Exception">If remote/web-service error occurs.</exception>
        public bool RecalculateProdOrder(WebService_ProdOrderStatus prodOrderStatus, string prodOrderNo, DateTime dueDate)
        {
            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => string.Format(
                          "IntegrationServiceProxy::RecalculateProdOrder()\r\n"
                        + "prodOrderStatus: {0}\r\n"
                        + "prodOrderNo:     {1}\r\n"
                        + "dueDate:         {2}",
                          Diag.EnumInfo(prodOrderStatus), Diag.StringInfo(prodOrderNo), Diag.DateTimeInfo(dueDate)));

            // Starts out true because the service returns nothing; only an exception turns it to
            // false.
            bool success = true;
            try
            {
                _svc.RecalculateProdOrder((int)prodOrderStatus, prodOrderNo, dueDate);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, $"Failed to recalculate prod. order (prodOrderStatus={prodOrderStatus}, prodOrderNo={prodOrderNo}, dueDate={dueDate})");
                success = false;
            }

            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => "IntegrationServiceProxy::RecalculateProdOrder - returning\r\n"
                      + "success: " + Diag.ObjectInfo(success));
            return success;
        }
        #endregion;


        #region Web API: Setting Management

        /// <summary>
        /// Read an existing setting's value from the XPXInfo record.
        /// </summary>
        /// <param name="settingName">The named setting e.g. xpx_APIKey, etc.</param>
        /// <param name="throwOnError">False to return an empty string on BC errors; true to throw instead.</param>
        /// <returns>The named setting's value, or an empty string if it doesn't exist.</returns>
        public string ReadSetting(string settingName, bool throwOnError = false)
        {
            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => string.Format(
                      "IntegrationServiceProxy::ReadSetting()\r\n"
                      + "settingName:  {0}\r\n"
                      + "throwOnError: {1}",
                      Diag.StringInfo(settingName), Diag.ObjectInfo(throwOnError)));

            // Starts out empty so a setting that does not exist reads back as string.Empty instead
            // of null.
            string settingValue = string.Empty;
            try
            {
                _svc.ReadSetting(settingName, ref settingValue);
            }
            catch (Exception ex)
            {
                string msg = $"Unable to read setting (name={settingName})";
                // With throwOnError the failure is wrapped in an ArgumentException and nothing is
                // logged here; otherwise it is logged and null is returned, which is different
                // from the empty string returned for a missing setting.
                if (throwOnError)
                {
                    throw new ArgumentException(msg, ex);
                }
                Log.WriteException(ex, msg);
                // Callers can tell a failed read (null) apart from an absent setting (empty
                // string).
                settingValue = null;
            }

            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => "IntegrationServiceProxy::ReadSetting - returning\r\n"
                      + "settingValue: " + Diag.StringInfo(settingValue));

            return settingValue;
        }

        /// <summary>
        /// Read an existing setting's value from the XPXInfo record -- but does not throw an exception if there's an error.
        /// </summary>
        /// <param name="settingName">The named setting e.g. xpx_APIKey, etc.</param>
        /// <param name="settingValue"></param>
        /// <returns>
        /// True is successful.
        /// settingValue contains the setting value, or string.Empty if it doesn't exist.
        /// </returns>
        public bool TryReadSetting(string settingName, out string settingValue)
        {
            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => "IntegrationServiceProxy::TryReadSetting()\r\n"
                      + "settingName: " + Diag.StringInfo(settingName));

            settingValue = string.Empty;
            // Transport and SOAP exceptions are logged and come back as false, as do failures the
            // service reports itself.
            bool success;
            try
            {
                success = _svc.TryReadSetting(settingName, ref settingValue);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, $"Unable to read setting (name={settingName})");
                settingValue = string.Empty;
                success = false;
            }

            // An out parameter cannot be captured in a lambda, so its value is copied to a local
            // for the deferred log message.
            var settingValueRef = settingValue;
            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => string.Format(
                          "IntegrationServiceProxy::TryReadSetting - returning\r\n"
                        + "success:      {0}\r\n"
                        + "settingValue: {1}",
                          Diag.ObjectInfo(success), Diag.StringInfo(settingValueRef)));
            return success;
        }

        /// <summary>
        /// Update a setting in the XPXInfo table.
        /// </summary>
        /// <param name="settingName">Setting name.</param>
        /// <param name="settingValue">Setting value.</param>
        /// <param name="throwOnError">False to return false on BC errors; true to throw instead.</param>
        /// <returns>
        /// True if the setting was updated.
        /// </returns>
        public bool SaveSetting(string settingName, string settingValue, bool throwOnError = false)
        {
            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => string.Format(
                          "IntegrationServiceProxy::SaveSetting()\r\n"
                        + "settingName:  {0}\r\n"
                        + "settingValue: {1}\r\n"
                        + "throwOnError: {2}",
                          Diag.StringInfo(settingName), Diag.StringInfo(settingValue), Diag.ObjectInfo(throwOnError)));

            // The service returns no status, so only an exception makes this false.
            bool success = true;
            try
            {
                _svc.SaveSetting(settingName, settingValue);
            }
            catch (Exception ex)
            {
                string msg = $"Failed to save setting (name={settingName})";
                if (throwOnError)
                {
                    // The inner exception is kept so the remote cause stays visible to the caller.
                    throw new Exception(msg, ex);
                }
                Log.WriteException(ex, msg);
                success = false;
            }

            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => "IntegrationServiceProxy::SaveSetting - returning\r\n"
                      + "success: " + Diag.ObjectInfo(success));
            return success;
        }

        /// <summary>
        /// Delete an existing setting in the XPXInfo table.
        /// </summary>
        /// <param name="settingName">Setting name.</param>
        /// <param name="throwOnError">False to return false on BC errors; true to throw instead.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool DeleteSetting(string settingName, bool throwOnError = false)
        {
            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => string.Format(
                          "IntegrationServiceProxy::DeleteSetting()\r\n"
                        + "settingName:  {0}\r\n"
                        + "throwOnError: {1}",
                          Diag.StringInfo(settingName), Diag.ObjectInfo(throwOnError)));

            bool success;
            try
            {
                // The service's own return value is passed through, so a delete the server rejects
                // gives false without an exception.
                success = _svc.DeleteSetting(settingName);
            }
            catch (Exception ex)
            {
                string msg = $"Failed to delete setting (name={settingName})";
                if (throwOnError)
                {
                    throw new Exception(msg, ex);
                }
                Log.WriteException(ex, msg);
                success = false;
            }

            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => "IntegrationServiceProxy::DeleteSetting - returning\r\n"
                      + "success: " + Diag.ObjectInfo(success));
            return success;
        }
        #endregion


        // ---------------------------------------------------------------------
        // MSNav Setup - Server Tab
        // ---------------------------------------------------------------------

        #region MSNav Setup UI Extension - Server Tab

        /// <summary>
        /// Gather setup information needed in the Server Setup tab.
        /// </summary>
        /// <returns>Server setup metadata.</returns>
        /// <exception cref="Exception"></exception>
        /// <exception cref="ArgumentException"></exception>
        public NavUserInfo WhoAmI()
        {
            DiagLog?.WriteIf(Diag.Level.Http, "IntegrationServiceProxy::WhoAmI()");

            string databaseName = "";
            string userName = "";
            try
            {
                // The two ref strings are filled in by the service; they start out empty so a
                // partial response still yields non-null fields.
                _svc.WhoAmI(ref databaseName, ref userName);
            }
            catch (Exception ex)
            {
                // If an error occurs then most likely the cause was a client HTTP error, i.e. 
                // 1) a page with the given name exists but it is not a Page, 
                // 2) the wrong URL (i.e. typo'ed or case-  sensitive mismatch), or 
                // 3) the web service itself wasn't updated/patched on the server or web-service overloads are incorrect.
                throw new Exception("Unable to call WhoAmI function", ex);
            }

            // The database name returned by the service is stored as CompanyName.
            var userInfo = new NavUserInfo {
                CompanyName = databaseName,
                UserId = userName
            };
            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => "IntegrationServiceProxy::WhoAmI - returning\r\n"
                      + "userInfo: " + Diag.ObjectInfo(userInfo, o => o.ToDebugString("   ")));

            return userInfo;
        }
        #endregion


        // ---------------------------------------------------------------------
        // MSNav Setup - NAV Users Tab
        // ---------------------------------------------------------------------

        #region MSNav Setup UI Extension - USERS Tab

        /// <summary>
        /// Get the number of NAV user accounts licensed for the configured NAV database.
        /// </summary>
        /// <returns>Licensed number of users, or -1 if number of licensed users cannot be determined (e.g. due to Demo license).</returns>
        /// <exception cref="Exception"></exception>
        public int GetNavLicenseCount()
        {
            DiagLog?.WriteIf(Diag.Level.Http, "IntegrationServiceProxy::GetNavLicenseCount()");
            int licenseCount;
            try
            {
                licenseCount = _svc.GetNavLicenseCount();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to retrieve NAV license count.", ex);
            }

            // -1 is a sentinel from the service and is returned to the caller unchanged, so
            // callers must test for it before using the count.
            if (licenseCount == -1)
            {
                DiagLog?.WriteIf(Diag.Level.Error, "Unable to determine NAV license count (may be a demo license).");
            }

            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => "IntegrationServiceProxy::GetNavLicenseCount - returning\r\n"
                      + "licenseCount: " + Diag.NumberInfo(licenseCount));

            return licenseCount;
        }

        /// <summary>
        /// Check to see if a user belongs to a role (which includes permission sets, permission groups).
        /// </summary>
        /// <param name="userId">User ID for a NAV login which may or may not be a member of the given role.</param>
        /// <param name="roleId">ID of a NAV role to check for membership.</param>
        /// <returns>True if the user is a member of the specified role, false otherwise.</returns>
        /// <exception cref="ArgumentException"></exception>
        public bool CheckRoleMember(string userId, string roleId)
        {
            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => string.Format(
                          "IntegrationServiceProxy::CheckRoleMember()\r\n"
                        + "userId: {0}\r\n"
                        + "roleId: {1}",
                          Diag.StringInfo(userId), Diag.StringInfo(roleId)));

            bool success;
            try
            {
                success = _svc.CheckRoleMember(userId, roleId);
            }
            catch (Exception ex)
            {
                // Remote failures come out as ArgumentException, on the assumption that an unknown
                // user or role is the likely cause; callers catch that type.
                throw new ArgumentException($"Unable to check role membership (userId='{userId}', roleId='{roleId}')", ex);
            }

            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => "IntegrationServiceProxy::CheckRoleMember - returning\r\n"
                      + "success: " + Diag.ObjectInfo(success));

            return success;
        }

        /// <summary>
        /// Count number of NAV user accounts with the specified role.
        /// </summary>
        /// <param name="roleId">NAV role ID to count.</param>
        /// <returns>Count</returns>
        /// <exception cref="ArgumentException">NAV error</exception>
        public int GetRoleMemberCount(string roleId)
        {
            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => "IntegrationServiceProxy::GetRoleMemberCount()\r\n"
                      + "roleId: " + Diag.StringInfo(roleId));

            int memberCount;
            try
            {
                // The value is the service's own count for the role and is passed back without any
                // check.
                memberCount = _svc.CountRoleMembers(roleId);
            }
            catch (Exception ex)
            {
                throw new ArgumentException($"Unable to count role membership (roleId='{roleId}')", ex);
            }

            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => "IntegrationServiceProxy::GetRoleMemberCount - returning\r\n"
                      + "memberCount: " + Diag.NumberInfo(memberCount));

            return memberCount;
        }

        /// <summary>
        /// Determine how many NAV users there are (which doesn't depend on the NAV CAL).
        /// </summary>
        /// <returns>User count.</returns>
        /// <exception cref="ArgumentException">NAV error</exception>
        public int GetNavUserCount()
        {
            DiagLog?.WriteIf(Diag.Level.Http, "IntegrationServiceProxy::GetNavUserCount()");

            int userCount;
            try
            {
                userCount = _svc.CountNavUsers();
            }
            catch (Exception ex)
            {
                // This one throws InvalidOperationException, not the ArgumentException its doc
                // names, so callers must catch accordingly.
                throw new InvalidOperationException("Unable to count NAV user accounts", ex);
            }

            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => "IntegrationServiceProxy::GetNavUserCount - returning\r\n"
                      + "userCount: " + Diag.NumberInfo(userCount));

            return userCount;
        }
        #endregion


        // ---------------------------------------------------------------------
        // MSNav Setup - Extension Tab
        // ---------------------------------------------------------------------
        #region MSNav Setup UI Extension - Extension Tab

        /// <summary>
        /// Get the extension version number i.e. what version of the .fob/source code was loaded.
        /// </summary>
        /// <returns>Version string e.g. "104" representing patch 1.4.</returns>
        /// <exception cref="InvalidOperationException"></exception>
        public string GetExtensionVersion()
        {
            DiagLog?.WriteIf(Diag.Level.Http, "IntegrationServiceProxy::GetExtensionVersion()");
            string extensionVersion;
            try
            {
                // The version is returned as the raw string, for example "104"; no parsing into
                // parts is done here.
                extensionVersion = _svc.GetExtensionVersion();
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Unable to obtain extension version", ex);
            }

            DiagLog?.WriteIf(
                Diag.Level.Http,
                () => "IntegrationServiceProxy::GetExtensionVersion - returning\r\n"
                      + "extensionVersion: " + Diag.StringInfo(extensionVersion));

            return extensionVersion;
        }
        #endregion


        // -------------------------------------------------------------------------
        // Dispose
        // -------------------------------------------------------------------------
        #region Dispose

        /// <summary>
        /// Cleanup allocated resources.
        /// </summary>
        public void Dispose()
        {
            // Releases the underlying SOAP client; the proxy must not be used after this.
            _svc.Dispose();
        }
        #endregion
    }
}
