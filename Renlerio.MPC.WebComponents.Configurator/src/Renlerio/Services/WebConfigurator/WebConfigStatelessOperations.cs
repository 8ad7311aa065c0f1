/*
 * Turns the base class's session-based configuration operations into single calls for a WCF
 * service with one instance per client session. The constructor refuses to create an instance when
 * the site is off, the service is disabled or the site is under maintenance. Most operations
 * authenticate the client, run the matching base operation, and then either save or cancel the
 * working configuration, depending on the AutoSaveConfiguration behavior. A failed save replaces
 * the operation's result through createFailureResult. ReplaceSeriesModel does not use the base
 * configuration operations: it reads configuration XML from the integrator, rewrites series and
 * model attributes on one line item, and saves the full document back through the integrator.
 */
using Diag = Renlerio.Common.Diagnostics;

using ExpCommon = Renlerio.Common;
using ExpCore = Renlerio.Core;
using Integ = Renlerio.MPC.Common.Integration;
using MPCCommon = Renlerio.MPC.Common;
using ExpCommonCfg = Renlerio.Common.Configuration.Settings;
using MPCWeb = Renlerio.MPC.Common.Web;
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Xml.Linq;
using Renlerio.Common.Utility;
using Renlerio.Core.Utility;
using Renlerio.Services.WebConfigurator.Contracts;


namespace Renlerio.Services.WebConfigurator
{
    #region Service Implementation

    /// <summary>
    /// With PerSession instancing, one instance serves one client session, so base class state such
    /// as InSession and the working configuration carries over between calls in that session.
    /// ASP.NET compatibility is Required, so the service can only be activated by a host with that
    /// mode enabled.
    /// </summary>
    [ServiceBehavior(Namespace = "http://services.renlerio.com", InstanceContextMode = InstanceContextMode.PerSession)]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    public class WebConfigStatelessOperations : WebConfigSvcBase, IWebConfigStatelessOperations
    {
        /// <summary>
        /// The public constructor, used by WCF activation, always checks that the service is
        /// enabled. The internal overload lets callers in this assembly skip that one check, but
        /// the offline and maintenance checks still run.
        /// </summary>
        public WebConfigStatelessOperations() : this(true) { }
        internal WebConfigStatelessOperations(bool validateServiceEnabled)
        {
            var settings = ExpCommonCfg.ExpSettings.User;
            // The checks run in a fixed order: offline, then disabled, then maintenance. The first
            // one that fails logs its localized message and throws a plain Exception, so no
            // instance is created.
            if (settings.Site.OperatingMode == ExpCommonCfg.SiteOperatingMode.Off)
            {
                string message = this.getString("ERROR_OFFLINE");
                ExpCommon.Utility.Log.WriteError(message, "Web Configurator Service Unavailable");
                throw new Exception(message);
            }

            if (validateServiceEnabled && !ExpCommonCfg.ExpSettings.Site.Services.WebConfigurator.Enabled)
            {
                string message = this.getString("ERROR_SVC_DISABLED");
                ExpCommon.Utility.Log.WriteError(message, "Web Configurator Service Unavailable");
                throw new Exception(message);
            }

            if (ExpCommonCfg.ExpSettings.IsSiteUnderMaintenance)
            {
                string message = this.getString("ERROR_MAINTENANCE");
                ExpCommon.Utility.Log.WriteError(message, "Web Configurator Service Unavailable");
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Looks up a message by id in the string cache, with no user state, so constructor errors
        /// use the cache's default strings.
        /// </summary>
        private string getString(string stringId)
        {
            var stringCache = MPCWeb.StringCache.GetStrings(userState: null, null);
            return stringCache[stringId];
        }


        ConfigurationMetadata IWebConfigStatelessOperations.GetMetadata(ClientConnectInfo connectInfo, ConfigHeader header)
        {
            // The timing scope wraps the whole operation, including authentication and the cancel
            // that follows.
            using (new Diag.DiagTiming(DiagLog, "IWebConfigStatelessOperations::GetMetadata()"))
            {
                this.AuthenticateClient(connectInfo, header);

                // The metadata is read first, and then CancelConfiguration is called with default
                // parameters before it is returned, so this call never saves anything.
                var metadata = this.GetMetadata(header);
                this.CancelConfiguration(new CancelConfigParameters());

                return metadata;
            }
        }
        CreateConfigurationResult IWebConfigStatelessOperations.CreateConfigurationFromXml(ClientConnectInfo connectInfo, NewXmlConfigParameters parameters)
        {
            using (new Diag.DiagTiming(DiagLog, "IWebConfigStatelessOperations::CreateConfigurationFromXml()"))
            {
                this.AuthenticateClient(connectInfo, parameters.Header);
                // When OperationBehaviors is null, AutoSaveConfiguration counts as true. For
                // example, a request with no behaviors runs the session check, the create and then
                // a save.
                bool autoSaveConfig = parameters.OperationBehaviors?.AutoSaveConfiguration ?? true;
                if (autoSaveConfig)
                {
                    //Start a session If AutoSaveConfig flag is 'true' (A forced authentication is required in stateless operation)
                    //otherwise, an exact session is required (You must call OpenSession() before calling this operation when AutoSaveConfig flag is 'false')
                    this.CheckAuthenticatedSession(nameof(IWebConfigStatelessOperations.CreateConfigurationFromXml));
                }

                // The create runs in both modes. Only the auto-save flag decides whether a save or
                // a cancel follows.
                var result = this.CreateConfigurationFromXml(parameters);
                if (autoSaveConfig)
                {
                    // Unlike the model and copy variants, this save passes the caller's
                    // DiagnosticOutput setting on to SaveConfiguration.
                    var saveParams = new SaveConfigParameters() { DiagnosticOutput = parameters.DiagnosticOutput };
                    var saveResult = this.SaveConfiguration(saveParams);

                    // Only a Failure result code from the save replaces the create result. With
                    // any other code, the caller gets the create result unchanged.
                    if (saveResult.ResultCode == ConfigurationResultCode.Failure)
                        result = this.createFailureResult<CreateConfigurationResult>(saveResult);
                }
                else
                {
                    // Without auto-save, the created configuration is not saved here.
                    // CancelConfiguration is called instead, and the create result is returned as
                    // it is.
                    this.CancelConfiguration(new CancelConfigParameters());
                }

                return result;

            }
        }
        CreateConfigurationResult IWebConfigStatelessOperations.CreateConfigurationFromModel(ClientConnectInfo connectInfo, NewModelConfigParameters parameters)
        {
            using (new Diag.DiagTiming(DiagLog, "IWebConfigStatelessOperations::CreateConfigurationFromModel()"))
            {
                this.AuthenticateClient(connectInfo, parameters.Header);
                bool autoSaveConfig = parameters.OperationBehaviors?.AutoSaveConfiguration ?? true;
                if (autoSaveConfig)
                {
                    //Start a session If AutoSaveConfig flag is 'true' (A forced authentication is required in stateless operation)
                    //otherwise, an exact session is required (You must call OpenSession() before calling this operation when AutoSaveConfig flag is 'false')
                    this.CheckAuthenticatedSession(nameof(IWebConfigStatelessOperations.CreateConfigurationFromModel));
                }

                // Follows the same pattern as the XML variant, except that the save uses default
                // SaveConfigParameters with no diagnostic setting.
                CreateConfigurationResult result = this.CreateConfigurationFromModel(parameters);
                if (autoSaveConfig)
                {
                    SaveConfigurationResult saveResult = this.SaveConfiguration(new SaveConfigParameters());

                    if (saveResult.ResultCode == ConfigurationResultCode.Failure)
                        result = this.createFailureResult<CreateConfigurationResult>(saveResult);
                }
                else
                {
                    this.CancelConfiguration(new CancelConfigParameters());
                }

                return result;
            }
        }

        ReplaceConfigurationResult IWebConfigStatelessOperations.ReplaceConfigurationXml(ClientConnectInfo connectInfo, ReplaceXmlConfigParameters parameters)
        {
            using (new Diag.DiagTiming(DiagLog, "IWebConfigStatelessOperations::ReplaceConfigurationXml()"))
            {
                this.AuthenticateClient(connectInfo, parameters.Header);
                bool autoSaveConfig = parameters.OperationBehaviors?.AutoSaveConfiguration ?? true;
                if (autoSaveConfig)
                {
                    //Start a session If AutoSaveConfig flag is 'true' (A forced authentication is required in stateless operation)
                    //otherwise, an exact session is required (You must call OpenSession() before calling this operation when AutoSaveConfig flag is 'false')
                    this.CheckAuthenticatedSession(nameof(IWebConfigStatelessOperations.ReplaceConfigurationXml));
                }

                var result = this.ReplaceConfigurationXml(parameters);
                // Save or cancel happens only when a session is open and the replace reported
                // NoError. A failed replace, or a call with no session, returns the replace result
                // without saving or cancelling.
                if (this.InSession && result.FailureCode == ConfigurationFailureCode.NoError)
                {
                    if (autoSaveConfig)
                    {
                        var saveResult = this.SaveConfiguration(new SaveConfigParameters());

                        if (saveResult.ResultCode == ConfigurationResultCode.Failure)
                            result = this.createFailureResult<ReplaceConfigurationResult>(saveResult);
                    }
                    else
                    {
                        this.CancelConfiguration(new CancelConfigParameters());
                    }
                }

                return result;
            }
        }
        DeleteConfigurationResult IWebConfigStatelessOperations.DeleteConfiguration(ClientConnectInfo connectInfo, DeleteConfigParameters parameters)
        {
            using (new Diag.DiagTiming(DiagLog, "IWebConfigStatelessOperations::DeleteConfiguration()"))
            {
                this.AuthenticateClient(connectInfo, parameters.Header);

                // It must be an authenticated session that requires a forced reason code.  
                //If this is a stateless call then ChecAuthenticatedSession already started a session and returns
                this.CheckAuthenticatedSession(nameof(IWebConfigStatelessOperations.DeleteConfiguration));

                // The delete runs only when behaviors are absent or auto-save is true. When
                // AutoSaveConfiguration is false, nothing is deleted and a new
                // DeleteConfigurationResult with default values is returned.
                if (parameters.OperationBehaviors == null || parameters.OperationBehaviors.AutoSaveConfiguration)
                {
                    var result = this.DeleteConfiguration(parameters);
                    return result;
                }

                return new DeleteConfigurationResult();
            }
        }

        UpdateConfigurationResult IWebConfigStatelessOperations.UpdateConfiguration(ClientConnectInfo connectInfo, UpdateConfigParameters parameters, Int32 lineItemId)
        {
            using (new Diag.DiagTiming(DiagLog, "IWebConfigStatelessOperations::UpdateConfiguration()"))
            {
                this.AuthenticateClient(connectInfo, parameters.Header);

                // It must be an authenticated session that requires a forced reason code.  
                //If this is a stateless call then ChecAuthenticatedSession already started a session and returns
                this.CheckAuthenticatedSession(nameof(IWebConfigStatelessOperations.UpdateConfiguration));

                // The line item identified by lineItemId under the request header is loaded first,
                // with the request's context properties, so that UpdateConfiguration works on that
                // loaded configuration.
                var loadParam = new LoadConfigParameters(parameters.Header, lineItemId)
                {
                    ContextProperties = parameters.ContextProperties,
                };
                var loadResult = this.LoadConfiguration(loadParam);

                var result = this.UpdateConfiguration(parameters);

                // The auto-save flag is read only after the update. It affects only the
                // save-or-cancel step, not the session check above.
                bool autoSaveConfig = parameters.OperationBehaviors?.AutoSaveConfiguration ?? true;
                if (autoSaveConfig)
                {
                    var saveResult = this.SaveConfiguration(new SaveConfigParameters());

                    if (saveResult.ResultCode == ConfigurationResultCode.Failure)
                        result = this.createFailureResult<UpdateConfigurationResult>(saveResult);
                }
                else
                {
                    this.CancelConfiguration(new CancelConfigParameters());
                }

                return result;
            }
        }

        ReplaceSeriesModelResult IWebConfigStatelessOperations.ReplaceSeriesModel(ClientConnectInfo connectInfo, ReplaceSeriesModelParameters parameters)
        {
            using (new Diag.DiagTiming(DiagLog, "IWebConfigStatelessOperations::ReplaceSeriesModel()"))
            {
                // Maintenance is checked again at call time, because a per-session instance may
                // outlive its constructor's check. Here it returns a SiteIsUnderMaintenance
                // failure result instead of throwing.
                if (ExpCommonCfg.ExpSettings.IsSiteUnderMaintenance)
                {
                    return base.CreateFailureResult<ReplaceSeriesModelResult>(ConfigurationFailureCode.SiteIsUnderMaintenance, configParameters: null);
                }

                // With no integrator configured, the call faults before the client is
                // authenticated.
                if (!Integ.WebIntegratorProxyFactory.HasIntegrator)
                {
                    throw new FaultException("Integration target not specified on server.");
                }

                this.AuthenticateClient(connectInfo, parameters.Header);
                this.CheckAuthenticatedSession(nameof(IWebConfigStatelessOperations.ReplaceSeriesModel));
                this.CheckConfigHeader(parameters.Header);

                var connectReq = ConnectionHelper.Build(parameters.Header, this.ConnectInfo);
                // A connection request that cannot be built gives the caller a null result, not a
                // fault.
                if (connectReq == null)
                {
                    return null;
                }

                // FaultExceptions pass through unchanged. Any other exception is logged and
                // rethrown as a FaultException carrying only its message.
                try
                {
                    // If the integrator does not implement IWebIntegrator4, the cast throws
                    // InvalidCastException, and the catch below turns that into a FaultException.
                    var integrator = (Integ.IWebIntegrator4)Integ.WebIntegratorProxyFactory.GetIntegrator();
                    integrator.Connect(connectReq);
                    string xml;
                    // There are two read paths: IBasicIntegration supplies user access and XML
                    // directly, while other integrators need a context and the "configxml"
                    // indexer. Both paths require Edit access before the XML is read.
                    if (integrator is Integ.IBasicIntegration basicIntegration)
                    {
                        this.CheckUserAccess(ExpCommon.Security.AccessLevel.Edit, basicIntegration.GetUserAccess());
                        xml = basicIntegration.GetConfigurationXml();
                    }
                    else
                    {
                        ExpCommon.Utility.Log.Write("Integrator does not implement " + typeof(Integ.IBasicIntegration).FullName + "; IWebConfigStatelessOperations.ReplaceSeriesModel(..) would be more efficient if implemented.");

                        var integContext = integrator.AcquireContext();
                        this.CheckUserAccess(ExpCommon.Security.AccessLevel.Edit, integContext.UserAccess);
                        xml = integrator["configxml"]?.ToString();
                    }

                    // Finds the element for the requested line item within the configuration XML.
                    // If it is missing, the exception names the header type, header id and line
                    // item.
                    var configElem = MPCCommon.Documents.Configuration.GetLineItemElement(xml, parameters.LineItemId, false);
                    if (configElem == null)
                    {
                        throw new Exception($"Unable to replace series/model; specified configuration does not exist ({parameters.Header.Type}, {parameters.Header.Id}, {parameters.LineItemId}).");
                    }

                    // Returns true only when the attribute was added or its value changed, with
                    // the comparison done by AreEqual. For example, setting seriesid to "A" when
                    // it is already "A" returns false.
                    Func<XElement, string, string, bool> UpdateAttribute = (elem, attrName, attrValue) =>
                    {
                        var attr = elem.Attributes().FirstOrDefault(x => x.Name == attrName);
                        if (attr == null)
                        {
                            attr = new XAttribute(attrName, attrValue);
                            elem.Add(attr);
                            return true; // added
                        }
                        else if (!attr.Value.AreEqual(attrValue))
                        {
                            attr.Value = attrValue;
                            return true; // updated
                        }
                        else
                        {
                            return false; // not updated
                        }

                    };
                    // Removes only the first child element with that name, and does nothing when
                    // there is none.
                    Action<XElement, string> RemoveElement = (elem, elemName) =>
                    {
                        elem.Elements().FirstOrDefault(x => x.Name == elemName)?.Remove();
                    };

                    bool updateSeries = false;
                    bool updateModel = false;

                    // A blank or whitespace SeriesId skips the whole series step, and the existing
                    // seriesid is kept.
                    if (!string.IsNullOrWhiteSpace(parameters.SeriesId))
                    {
                        var series = Renlerio.MPC.Common.StateManagement.IdentifiersUtil.GetSeriesFromCache(parameters.SeriesId, ignoreException: false, connectInfo: null);

                        // An unresolved series is rejected only when ValidateIdentifiers is set.
                        // Otherwise the unresolved id is still written to the attribute.
                        if (Renlerio.Core.Mpc.DataAccess.Identifiers.SeriesIdentifier.Unspecified == series && parameters.ValidateIdentifiers)
                        {
                            throw new Exception("SeriesID cannot be resolved (" + parameters.SeriesId + ").");
                        }

                        if (UpdateAttribute(configElem, "seriesid", parameters.SeriesId))
                        {
                            updateSeries = true;

                            // The stored series description is dropped only when the id actually
                            // changed, so it no longer sits beside a different series id.
                            RemoveElement(configElem, "seriesdesc");
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(parameters.ModelId))
                    {
                        // The model lookup is keyed by the requested SeriesId together with
                        // ModelId, not by the seriesid already in the XML.
                        var model = Renlerio.MPC.Common.StateManagement.IdentifiersUtil.GetModelFromCache(parameters.SeriesId, parameters.ModelId, ignoreException: false, connectInfo: null);

                        if (Renlerio.Core.Mpc.DataAccess.Identifiers.ModelIdentifier.Unspecified == model && parameters.ValidateIdentifiers)
                        {
                            throw new Exception("ModelID cannot be resolved (" + parameters.SeriesId + ":" + parameters.ModelId + ").");
                        }

                        if (UpdateAttribute(configElem, "modelid", parameters.ModelId))
                        {
                            updateModel = true;

                            RemoveElement(configElem, "modeldesc");
                        }
                    }

                    // The timestamp and draft flag are touched only when at least one id changed.
                    // If both ids are unchanged, the XML is saved back without a new modifiedon
                    // value.
                    if (updateSeries || updateModel)
                    {
                        UpdateAttribute(configElem, "modifiedon", System.DateTime.UtcNow.ToIso8601());

                        if (parameters.AutoDraftMode)
                        {
                            UpdateAttribute(configElem, "isdraft", "1");
                        }
                    }

                    // The whole document is serialized from its root, not just the line item,
                    // because the integrator saves the complete configuration XML.
                    var newXml = configElem.Document?.Root?.ToString(SaveOptions.DisableFormatting);
                    if (newXml == null)
                    {
                        throw new Exception("An error occurred building the configuration XML.");
                    }

                    bool saved;
                    // The save path mirrors the read path: IBasicIntegration saves directly, while
                    // other integrators commit through a configuration-only save context.
                    if (integrator is Integ.IBasicIntegration basicIntegration2)
                    {
                        saved = basicIntegration2.SaveConfigurationXml(newXml);
                    }
                    else
                    {
                        var saveContext = Integ.SaveContext.CommitConfigOnly();
                        saved = integrator.SaveConfiguration(newXml, saveContext);
                    }

                    // The returned Configuration holds only the line item element.
                    // OmitConfigurationXmlFromResult clears its XML.
                    var config = new Configuration(configElem.ToString(SaveOptions.DisableFormatting));
                    if (parameters.OmitConfigurationXmlFromResult)
                    {
                        config.ClearXml();
                    }

                    // ResultCode reflects only the integrator's boolean save result. FailureCode
                    // is left at its default.
                    var result = new ReplaceSeriesModelResult()
                    {
                        Header = parameters.Header,
                        Configuration = config,
                        ResultCode = saved ? ConfigurationResultCode.Success : ConfigurationResultCode.Failure,
                        LineItemId = parameters.LineItemId,
                    };

                    return result;
                }
                catch (FaultException)
                {
                    throw;
                }
                catch (Exception exc)
                {
                    ExpCommon.Utility.Log.WriteException(exc, "Error in IWebConfigStatelessOperations::ReplaceSeriesModel().");
                    throw new FaultException(exc.Message);
                }
            }
        }

        CreateConfigurationResult IWebConfigStatelessOperations.CreateConfigurationFromCopy(ClientConnectInfo connectInfo, NewCopyConfigParameters parameters)
        {
            using (new Diag.DiagTiming(DiagLog, "IWebConfigStatelessOperations::CreateConfigurationFromCopy()"))
            {
                this.AuthenticateClient(connectInfo, parameters.Header);
                // Follows the same pattern as the model variant: a session check and a save with
                // default parameters when auto-saving, or a cancel otherwise.
                var autoSaveConfig = parameters.OperationBehaviors?.AutoSaveConfiguration ?? true;
                if (autoSaveConfig)
                {
                    //Start a session If AutoSaveConfig flag is 'true' (A forced authentication is required in stateless operation)
                    //otherwise, an exact session is required (You must call OpenSession() before calling this operation when AutoSaveConfig flag is 'false')
                    this.CheckAuthenticatedSession(nameof(IWebConfigStatelessOperations.CreateConfigurationFromCopy));
                }

                CreateConfigurationResult result = this.CreateConfigurationFromCopy(parameters);
                if (autoSaveConfig)
                {
                    var saveResult = this.SaveConfiguration(new SaveConfigParameters());
                    if (saveResult.ResultCode == ConfigurationResultCode.Failure)
                        result = this.createFailureResult<CreateConfigurationResult>(saveResult);
                }
                else
                {
                    this.CancelConfiguration(new CancelConfigParameters());
                }

                return result;
            }
        }

        /// <summary>
        /// Builds a new result of the operation's type with the save result's codes, configuration,
        /// line item, diagnostics and messages copied in. Nothing from the original operation
        /// result survives, including its Header.
        /// </summary>
        private T createFailureResult<T>(SaveConfigurationResult saveResult) where T : ConfigurationResult, new ()
        {
            T result = new T();

            result.ResultCode = saveResult.ResultCode;
            result.FailureCode = saveResult.FailureCode;
            result.Configuration = saveResult.Configuration;
            result.LineItemId = saveResult.LineItemId;
            result.DiagnosticData = saveResult.DiagnosticData;
            result.ResultMessages = saveResult.ResultMessages;

            return result;
        }
    }
    #endregion
}
