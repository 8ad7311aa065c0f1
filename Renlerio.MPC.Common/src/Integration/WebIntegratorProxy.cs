/*
 * Wraps one WebIntegratorBase and drives its load and save calls, bracketing each with the
 * integrator's extension hooks in a fixed order: Begin, the before hook, the integrator call, the
 * after hook, then End. Each hook goes through a static wrapper that catches and logs exceptions,
 * and a failing before hook cancels the operation instead of aborting the caller. After a load,
 * the integrator context it returns is copied onto the WebConfiguratorContext that was passed in.
 * Saves go either through a configuration storage feature that takes an object model or through
 * the XML-based save.
 */
using Renlerio.Common;
using Renlerio.Common.AbstractDataTypes.Code;
using Renlerio.Common.Configuration.Settings;
using Renlerio.Common.Configurator;
using Renlerio.Common.Security;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common.CustomFunctions;
using Renlerio.MPC.Common.Documents;
using Renlerio.MPC.Common.Integration.Features;
using Renlerio.MPC.Common.Integration.Features.Storage;
using Renlerio.MPC.Common.Sdk.ConfigModel;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.Core.Utility.Xml;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.XPath;

namespace Renlerio.MPC.Common.Integration
{
    public class WebIntegratorProxy : IDisposable,
        IWebIntegratorProxy
    {
        #region Properties

        WebIntegratorBase _integrator;
        /// <summary>
        /// Set once from the constructor argument's runtime type; IsTypeOf uses it to test the
        /// wrapped inner integrator instead of the wrapper.
        /// </summary>
        readonly bool _isLegacyIntegrator;

        /// <inheritdoc />
        public string IntegrationSystem
        { get { return _integrator.IntegrationSystem; } }

        public WebIntegratorExtensionBase Extension
        { get { return ((IWebIntegratorBase)_integrator).Extension; } }

        #endregion


        #region Construction/Destruction        

        public WebIntegratorProxy(WebIntegratorBase integrator)
        {
            // Debug.Assert runs only in debug builds, so a null integrator is not checked in
            // release builds.
            Debug.Assert(integrator != null,"Invalid integrator instance; cannot be NULL.");
            _integrator = integrator;
            _isLegacyIntegrator = integrator is LegacyIntegrator;
        }

        public void Dispose()
        {
            // After this the proxy cannot be used, since each member reads _integrator.
            _integrator.Dispose();
            _integrator = null;
        }

        #endregion


        public LoadResult Load(WebConfiguratorContext context, IWebIntegratorConnect hostConnectParameters = null)
        {
            // Returns null for a missing context or when UserAccess exists and cannot view; a null
            // UserAccess makes the comparison false, so loading goes ahead.
            if (context == null || false == context.UserAccess?.CanView()) return null;

            LoadResult result = null;
            var success = false;

            var ext = Extension;

            try
            {
                bool cancel;
                // A cancel from Begin skips BeforeLoad and the load itself, but the outer finally
                // still calls AfterLoad with success false and then End.
                extBegin(ext, out cancel);
                if (!cancel) extBeforeLoad(ext, out cancel);

                if (!cancel)
                {
                    Log.WriteDiagIf(WebConfiguratorDiagSwitch.Integrator, "BEGIN: Loading Configuration");
                    try
                    {
												bool handled = false;
												#region Short-Circuit for Services (legacy vs. unauthenticated)
												// For unauthenticated connects nothing is loaded
												// from the host: when the session runs as a web
												// service and the site accepts unauthenticated
												// connections, a bare context carrying access
												// derived from the configurator mode becomes the
												// result. Otherwise handled stays false and the
												// branches below run.
												if (hostConnectParameters is UnauthenticatedConnectParameters)
												{
													var initSettings = UserState.Get(true).InitSettings;
													if (WebConfiguratorInteractionMode.WebService == initSettings.InteractionMode && ExpSettings.Site.Services.WebConfigurator.AcceptsUnauthenticatedConnections)
													{
														// ReadOnly mode maps to read-only access, Trial to
														// trial access, and every other mode to full
														// control.
														var userAccess = initSettings.Mode == ConfiguratorMode.ReadOnly ? UserAccess.ReadOnly() :
															initSettings.Mode == ConfiguratorMode.Trial ? UserAccess.Trial : UserAccess.FullControl;
														var unauthenticatedContext = new WebIntegratorContext { UserAccess = userAccess };
														result = FullXmlLoadResult.Success(unauthenticatedContext);
														handled = true;
													}
												} 
												#endregion

                        // With a storage feature, the header key comes from the connect
                        // parameters, then from the session and property cache, and if neither
                        // yields one the load throws; the finally blocks still log, run AfterLoad
                        // and End before the exception leaves Load.
                        if (!handled && _integrator.FeatureManager.HasFeatureImplementers(CoreIntegratorFeatures.ConfigStorage))
                        {
                            // Short-circuit the normal load mechanism to utilize any configuration storage implementations....
                            handled = true;  // less one crappy assumption; you have one configuration storage mechanism in your available toolset for feature implementations.
                            var idHeader = _integrator.IdentifyHeaderFrom(hostConnectParameters)
                                           ?? _integrator.IdentifyHeaderFrom(HttpContext.Current.Session, PropertyCache.Current)
                                           ?? throw new ApplicationException("Could not identify a header key from connect parameters or ambient contexts");
                            result = _integrator.LoadConfiguration(idHeader, hostConnectParameters, _integrator.DiagLogInternal);
                        }

                        if (!handled)
                        {
                            // default "out of the box" loading mechanism
                            var loadParameters = new LoadParameters
                            {
                                PerformAcquireContext = true,
                                ConnectParameters = hostConnectParameters
                            };
                            // The default path asks the integrator to acquire its context along
                            // with the configuration.
                            result = _integrator.Load(loadParameters);
                        }
                        // A null result counts as a failure.
                        success = result?.IsSuccessful ?? false;
                    }
                    finally
                    {
                        Log.WriteDiagIf(WebConfiguratorDiagSwitch.Integrator, () => success ? "END: Configuration Loaded Successfully" : "END: Failed to Load Configuration");
                    }
                }
            }
            finally
            {
                // Only a FullXmlLoadResult carries configuration XML; for any other result type
                // AfterLoad receives null.
                extAfterLoad(ext, success, (result as FullXmlLoadResult)?.ConfigurationXml);
                extEnd(ext);
            }

            // The context is updated only when the result carries an integrator context; after a
            // cancel the result is null, the context keeps its prior values and Load returns null.
            var wic = result?.IntegratorContext;
            if (wic != null)
            {
							context.IntegratorFeatureManager = _integrator.FeatureManager;
							context.IntegratorXmlContext = wic.XmlContext;
							// A blank user id from the integrator keeps the id already on the
							// context; ResolveUserId also tries the context XML first.
							context.UserId = ResolveUserId(wic) ?? context.UserId;
							context.UserAccess = wic.UserAccess;
							// A missing license, custom function list or builder falls back to
							// unlimited, an empty array and a new builder, so later code reads
							// non-null values.
							context.License = new LicenseData(wic.License ?? LicenseInfo.Unlimited);
							context.CustomFunctions = wic.CustomFunctions ?? new CustomFunctionBase[0];
							context.CustomFunctionBuilder = wic.CustomFunctionBuilder ?? new WebIntegratorFunctionBuilder();
							context.MergeSecurables(wic.EnumSecIds());
							// Constraints are combined with those already on the context through
							// Intersect instead of being replaced.
							context.Constraints = SeriesModelConstraints.Intersect(context.Constraints, wic.Constraints);
							// Precedence: the integrator's override, then the site default, then
							// IgnoreIfPossible. Example: override NotSet and site default NotSet
							// give IgnoreIfPossible; override NotSet and site default set give the
							// site default.
							context.ModelChangeBehavior = wic.OverrideModelChangeBehavior == ModelChangeBehavior.NotSet ?
																						  	ExpSettings.Site.CPQ.DefaultModelChangeBehavior == ModelChangeBehavior.NotSet ?
																						  		ModelChangeBehavior.IgnoreIfPossible : ExpSettings.Site.CPQ.DefaultModelChangeBehavior : wic.OverrideModelChangeBehavior;
							context.UserTimeZone = wic.UserTimeZone ?? TimeZoneInfo.Local;
							context.FormattingCulture = wic.FormattingCulture;
							context.AllowUserDateOverride = wic.AllowUserToOverrideDate;											
            }

						// Runs whether or not the load succeeded, and leaves the context's feature
						// list untouched when the integrator reports none.
						if (_integrator.Features.Any())
						{
							context.WebIntegratorFeatures = _integrator.Features;
						}
            return result;
        }

				private static bool UserUnableToModifyConfiguration(WebConfiguratorContext context) => !context.UserAccess.CanEdit();

				/// <summary>
				/// An integrator with no feature manager counts as having no storage feature.
				/// </summary>
				private bool IntegratorHasConfigStorageFeature() => _integrator.FeatureManager?.HasFeatureImplementers(CoreIntegratorFeatures.ConfigStorage) ?? false;

				private SaveResult ResultSavingConfigurationUsingObjectModel(ConfigurationSetItem configurationEntry, IWebIntegratorConnect hostConnectParameters,
					bool reloadIntegratorContext, SaveContext saveContext, ConfigurationSet configurationSet, string configurationXml)
				{
					SaveResult result;
					try
					{
						// First throws when no implementer of this writer type is registered; that
						// and any save exception are logged and turned into a null result.
						result = _integrator.FeatureManager
							.GetFeatureImplementers<IConfigurationEntryStorageWriter<ConfigurationSetItem>>(CoreIntegratorFeatures.ConfigStorage)
							.First()
							.SaveConfigurationObjectModel(configurationEntry, hostConnectParameters, reloadIntegratorContext, saveContext, configurationSet, configurationXml);
					}
					catch (Exception ex)
					{
						Log.WriteDiagExceptionIf(WebConfiguratorDiagSwitch.Storage, ex, () => "Existing storage feature implementations failed to save the configuration successfully.");
						result = null;
					}
					return result;
				}

        [Deprecated("This method signature exists for legacy support purposes only.  Please consider using an alternative.", "jdoe")]
        public SaveResult Save(
            WebConfiguratorContext context,
            SaveContext saveContext,
            IWebIntegratorConnect hostConnectParameters,
            bool reloadIntegratorContext,
            ref string configurationXml)
        {
            // Unlike the object-model Save, a user who cannot edit gets null here rather than
            // SaveResult.Failure.
            if (!context.UserAccess.CanEdit()) return null;

            SaveResult result = null;
            var success = false;
            var ext = Extension;

            bool cancel;
            extBegin(ext, out cancel);
            // Extension data is merged into the XML before BeforeSave, so BeforeSave, the save and
            // AfterSave all see the merged XML, and the caller's string is updated through ref.
            if (!cancel) configurationXml = extUpdateConfigWithExtensionData(ext,
                configurationXml, saveContext, out cancel);
            if (!cancel) extBeforeSave(ext, configurationXml, saveContext, out cancel);

            if (!cancel)
            {
                Log.WriteDiagIf(WebConfiguratorDiagSwitch.Integrator,"BEGIN: Saving Configuration:\r\n\r\n" + XmlCommon.FormatXml(configurationXml, false));
                try
                {
                    var saveParameters = new SaveParameters
                    {
                        SaveContext = saveContext,
                        ConnectParameters = hostConnectParameters,
                        PerformAcquireContext = reloadIntegratorContext,
                        ConfigurationXml = configurationXml,
                    };
                    result = _integrator.Save(saveParameters);
                    success = result?.IsSuccessful ?? false;
                }
                finally
                {
                    Log.WriteDiagIf(WebConfiguratorDiagSwitch.Integrator,() => success ? "END: Configuration Saved Successfully" : "END: Failed to SAVE Configuration");
                }
            }

            // AfterSave and End also run after a cancel, with success false; they follow the try
            // rather than sitting in a finally, so an exception thrown by the save skips them.
            extAfterSave(ext, success, configurationXml, saveContext);
            extEnd(ext);

            // Both operands are plain bools, so & gives the same value as &&; success true implies
            // result is non-null.
            if (reloadIntegratorContext & success)
            {
                context.IntegratorXmlContext = result.IntegratorContext?.XmlContext;
            }

            return result;
        }

        public SaveResult Save(WebConfiguratorContext context, SaveContext saveContext, IWebIntegratorConnect hostConnectParameters,
                          bool reloadIntegratorContext, ConfigurationSetItem configurationEntry,
                          ConfigurationSet configurationSet, string configurationXml)
        {
            // A user who cannot edit gets SaveResult.Failure; with a storage feature the object
            // model goes to the first registered writer.
            if (UserUnableToModifyConfiguration(context)) return SaveResult.Failure;
            if (IntegratorHasConfigStorageFeature())
            {
                return ResultSavingConfigurationUsingObjectModel(configurationEntry, hostConnectParameters, reloadIntegratorContext,
                    saveContext, configurationSet, configurationXml);
            }

            // With no storage feature this logs and returns null without saving anything.
            Log.WriteDiagIf(WebConfiguratorDiagSwitch.Storage,"Unable to identify a storage feature capable of processing an object model. Leveraging legacy save mechanisms");
            return null;
        }

				public PreferredConfigStateResult RetrievePreferredConfigState(ConfigContext context)
        {
            return extRetrievePreferredConfigState(Extension, context);
        }

        public virtual bool TryGetSetting(string settingName, out object result)
        {
            return _integrator.TryGetSetting(settingName, out result);
        }

        #region Passthrough from WebIntegratorBase

        public bool Connect(IWebIntegratorConnect connectParameters)
        {
            return _integrator.Connect(connectParameters);
        }

        public virtual TResult ExecuteAs<T, TResult>(Func<T, TResult> func) where T : class
        {
            // A null worker becomes an InvalidOperationException, so func never receives null.
            var integrator = _integrator.GetWorkerOfType<T>(defaultWhenNoWorker: false);
            if (integrator == null) throw new InvalidOperationException("The attempt to cast the integrator to the requested type failed.");
            return func(integrator);
        }

        public virtual void ExecuteAs<T>(Action<T> action) where T : class
        {
            var integrator = _integrator.GetWorkerOfType<T>(defaultWhenNoWorker: false);
            // Same null check as the Func overload, so action never receives null.
            if (integrator == null) throw new InvalidOperationException("The attempt to cast the integrator to the requested type failed.");
            action(integrator);
        }

        public bool IsTypeOf(Type type)
        {
            // For a legacy integrator the type test applies to the integrator it wraps, not to the
            // LegacyIntegrator itself.
            return _isLegacyIntegrator ? type.IsInstanceOfType(((LegacyIntegrator)_integrator).Integrator) : type.IsInstanceOfType(_integrator);
        }

        public bool SupportsFeature(WebIntegratorFeature feature)
        {
            return _integrator.SupportsFeature(feature);
        }

        #endregion

        #region Private Integrator Extension methods

        #region "bulletproof version of extension methods"

        static void extBegin(WebIntegratorExtensionBase ext, out bool cancel)
        {
            // Any exception from Begin is logged and cancels the operation instead of propagating.
            try { ext.Begin(); cancel = false; }
            catch (Exception ex) { Log.WriteException(ex); cancel = true; }
        }

        static void extEnd(WebIntegratorExtensionBase ext)
        {
            // Failures in End are logged and swallowed, as with the After hooks, since there is
            // nothing left to cancel.
            try { ext.End(); }
            catch (Exception ex) { Log.WriteException(ex); }
        }

        static string extUpdateConfigWithExtensionData(WebIntegratorExtensionBase ext, string configuration, SaveContext saveContext, out bool cancel)
        {
            try
            {
                cancel = false;
                // Remove saves carry no extension data, so the XML is returned unchanged.
                if (SaveType.Remove == saveContext.SaveType)
                {
                    return configuration;
                }

                var lineItemNav = Documents.Configuration.GetLineItemNav(configuration, saveContext.LineItemId);
                // The extension can cancel the save through cancel; a cancel or null data leaves
                // the XML unchanged.
                var extData = ext.GetExtensionData(lineItemNav, saveContext, out cancel);
                if (!cancel && extData != null)
                {
                    var extDataStr = extData.Data();
                    if (!string.IsNullOrEmpty(extDataStr))
                    {
                        // Attempt to find a custom line item element that has a 'P'extension data property already
                        // present.  If we can find it, we need to replace it...in general, extensions should be
                        // very intentional and atomic, and should be able to encompass the entire extension data capture
                        // process and the "get rules for lineItem" in one fluid motion.  If the end user is provisioning
                        // their own 'extensionData' node somewhere, it is most likely because they are not aware of this
                        // mechanism and they most likely want the iosystem data to still be there when retrieved later.

                        // Since we'll be getting a hold of a generic configuration along with its lineItemId and not actually
                        // have an XmlSerializable type that we should be able to easily update to our liking, we'll need to do some old fashioned
                        // source modifications to the XML.

                        var lineitemFinderREstr = @"<lineitem[^>]+id=""" + saveContext.LineItemId + @""".*?(?'POS')</lineitem>";
                        // Finds the lineitem element whose id attribute equals the save's line
                        // item id; the lazy .*? stops at the first closing tag after it, and the
                        // empty POS group marks the position just before that tag, where new data
                        // is inserted.
                        var lineitemFinderRE = new Regex(lineitemFinderREstr, RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Singleline);
                        var lineitemMatch = lineitemFinderRE.Match(configuration);

                        if (!lineitemMatch.Success)
                        {
                            // The catch below logs this exception, cancels the save and returns
                            // the XML unmodified.
                            throw new ArgumentException("Unable to inject extension data in Configuration XML; potentially malformed XML.");
                        }

                        // RE that finds any '<extensionData />' or '<extensionData>contents</extensionData>' elements (line item scoped
                        // because already found it!).
                        var extDataREstr = @"(?'EXCLUDE'<extensionData(\s*/>|.*?</extensionData>))";
                        var extDataRE = new Regex(extDataREstr, RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Singleline);
                        // Matching is limited to the line item's span, so an extensionData element
                        // in another line item is never replaced.
                        var extDataMatch = extDataRE.Match(configuration, lineitemMatch.Index, lineitemMatch.Length);

                        int pos = lineitemMatch.Groups["POS"].Index;
                        var sb = new StringBuilder();

                        // An existing element, empty or not, is replaced whole; otherwise a new
                        // element goes just before </lineitem>. Example: <lineitem
                        // id="5"><a/></lineitem> with data X becomes <lineitem
                        // id="5"><a/><extensionData>X</extensionData></lineitem>.
                        if (extDataMatch.Success)
                        {
                            var exGroup = extDataMatch.Groups["EXCLUDE"];
                            sb.Append(configuration.Substring(0, exGroup.Index));
                            sb.Append("<extensionData>");
                            sb.Append(extDataStr);
                            sb.Append("</extensionData>");
                            sb.Append(configuration.Substring(exGroup.Index + exGroup.Length));
                        }
                        else
                        {
                            sb.Append(configuration.Substring(0, pos));
                            sb.Append("<extensionData>");
                            sb.Append(extDataStr);
                            sb.Append("</extensionData>");
                            sb.Append(configuration.Substring(pos));
                        }

                        configuration = sb.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex);
                cancel = true;
            }

            return configuration;
        }

        static void extBeforeLoad(WebIntegratorExtensionBase ext, out bool cancel)
        {
            // BeforeLoad sets cancel itself; an exception forces cancel to true.
            try { ext.BeforeLoad(out cancel); }
            catch (Exception ex) { Log.WriteException(ex); cancel = true; }
        }

        static void extAfterLoad(WebIntegratorExtensionBase ext, bool isSuccessful, string configuration)
        {
            try { ext.AfterLoad(isSuccessful, configuration); }
            catch (Exception ex) { Log.WriteException(ex); }
        }

        static void extBeforeSave(WebIntegratorExtensionBase ext, string configuration, SaveContext saveContext, out bool cancel)
        {
            try { ext.BeforeSave(configuration, saveContext, out cancel); }
            catch (Exception ex) { Log.WriteException(ex); cancel = true; }
        }

        static void extAfterSave(WebIntegratorExtensionBase ext, bool isSuccessful, string configuration, SaveContext saveContext)
        {
            try { ext.AfterSave(isSuccessful, configuration, saveContext); }
            catch (Exception ex) { Log.WriteException(ex); }
        }

        public static PreferredConfigStateResult extRetrievePreferredConfigState(WebIntegratorExtensionBase ext, ConfigContext context)
        {
            try
            {
                return ext.RetrievePreferredConfigState(context);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex);
                // Failures fall back to PreferredConfigStateResult.Default rather than reaching
                // the caller.
                return PreferredConfigStateResult.Default;
            }
        }
        #endregion
        #endregion

        #region Private methods

        internal static String ResolveUserId(WebIntegratorContext wic)
        {
            // Whitespace-only ids count as absent; the fallback reads //mpccontext/userid from the
            // context XML, and invalid XML is logged and yields null.
            var retval = (String.IsNullOrWhiteSpace(wic.UserId) ? null : wic.UserId);
            if (retval == null && !String.IsNullOrWhiteSpace(wic.XmlContext))
            {
                try
                {
                    var nav = XmlCommon.GetNavigator(wic.XmlContext);
                    retval = XmlCommon.GetNodeValue(nav, "//mpccontext/userid");
                }
                catch (Exception ex) { Log.WriteException(ex, "Error resolving user id from context XML; data is invalid."); }
            }
            return retval;
        }

        #endregion
    }
}
