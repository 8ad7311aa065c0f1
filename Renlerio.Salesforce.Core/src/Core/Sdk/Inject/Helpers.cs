/*
 * Fills the shared singleton injection container with default implementations: an HTTP helper, a
 * Salesforce service proxy, session-variable and user-session-state wrappers, an HttpContextBase
 * wrapper and a property cache accessor. RegisterDefaultDependencies first raises
 * RegisteringDependencies so a subscriber can cancel the whole step, then registers each factory
 * and finally raises RegisteredDependencies. The proxy factory reads SalesforceSettings and,
 * without stored credentials, pulls an OAuth token from the property cache accessor resolved from
 * that same container.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Web;
using Renlerio.MPC.Common.Integration.Salesforce;
using Renlerio.MPC.Common.Integration.Salesforce.Configuration;
using Renlerio.Salesforce.Core.Contracts;
using Renlerio.Salesforce.Core.Framework;
using Renlerio.Salesforce.Core.Sdk.Contracts;

namespace Renlerio.Salesforce.Core.Sdk.Inject
{
	public static class Helpers
	{
		/// <summary>
		/// Both handlers receive the container as sender; RegisteringDependencies gets a
		/// CancelEventArgs it can set to Cancel, which skips every registration and
		/// RegisteredDependencies as well.
		/// </summary>
		public static EventHandler<CancelEventArgs> RegisteringDependencies;
		public static EventHandler<EventArgs> RegisteredDependencies;

		/// <summary>
		/// Registers the default dependencies.
		/// </summary>
		public static void RegisterDefaultDependencies()
		{
			var container = InjectContainer.SingletonContainer;
			if (continueRegisterDefaults(container))
			{
				// The HTTP helper and its configuration are added only when no IHttpHelper is
				// registered yet, so an earlier registration is left untouched.
				if (!container.HasRegistration<IHttpHelper>())
				{
					container.Register<IHttpHelper>((c) =>
					{
						return new HttpHelper((Encoding)null);
					});
					// The factory builds HttpHelper with a null encoding, and Encoding and
					// PrettyPrintResponses are supplied here instead; since getDefaultPrettyPrint
					// returns false, the flag equals SalesforceSettings.PrettyPrintSvcResponses.
					container.RegisterConfiguration<IHttpHelper>(
						new KeyValuePair<string, object>("Encoding", Encoding.UTF8),
						new KeyValuePair<string, object>("PrettyPrintResponses", getDefaultPrettyPrint() || SalesforceSettings.PrettyPrintSvcResponses)
					);
				}
				container.RegisterIf<ISalesforceServiceProxy>((c) =>
				{
					// With stored credentials the identifier is built from user credentials, app
					// id, secret and security token; otherwise it gets an access token, which is
					// null when the cache has none.
					if (SalesforceSettings.HasAuthCredentials)
					{
						return new SalesforceServiceProxy(
							new SalesforceIdentifier(
								SalesforceSettings.VersionString,
								SalesforceSettings.GetServiceCredentials(),
								SalesforceSettings.AppId,
								SalesforceSettings.AppSecret,
								SalesforceSettings.Auth_SecurityToken,
								SalesforceSettings.IsSandbox
							)
						);
					}
					else
					{
						var token = getCurrentOAuthToken();
						return new SalesforceServiceProxy(
							new SalesforceIdentifier(
								SalesforceSettings.VersionString,
								token, // Access Token
								SalesforceSettings.IsSandbox
							)
						);
					}
				   
				}
				);
				container.RegisterIf<ISessionVariables>((c) =>
				{
					return new HttpSessionVariables();
				}
				);
				container.RegisterIf<IUserSessionState>((c) =>
				{
					return new HttpUserSessionState();
				}
				);
				container.RegisterIf<HttpContextBase>((c) =>
				{
					// Outside an HTTP request HttpContext.Current is null, so this registration
					// then yields null rather than a wrapper.
					return HttpContext.Current == null
						? null
						: new HttpContextWrapper(HttpContext.Current);
				}
				);
				container.RegisterIf<IPropertyCacheAccessor>((c) =>
				{
					return new PropertyCacheAccessor();
				}
				);
				RegisteredDependencies?.Invoke(container, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Returns null in two cases, an uninitialized property cache or no entry under
		/// Cache_OAuthToken, and the token otherwise.
		/// </summary>
		private static string getCurrentOAuthToken()
		{
			var cache = InjectContainer.SingletonContainer.GetInstance<IPropertyCacheAccessor>();
			if (!cache.IsInitialized()) return null;
			string token;
			if (!cache.TryGetValue<string>(SharedConstants.Cache_OAuthToken, out token)) return null;
			return token;
		}

		/// <summary>
		/// Gets the current session state.
		/// </summary>
		/// <returns>The session state.</returns>
		public static IUserSessionState GetSessionState()
		{
			return InjectContainer.SingletonContainer.GetInstance<IUserSessionState>();
		}

		private static bool getDefaultPrettyPrint()
		{
			return false;
		}

		private static bool continueRegisterDefaults(InjectContainer container)
		{
			// With no subscriber there is nothing that could cancel, so registration proceeds
			// without creating event args.
			if (RegisteringDependencies == null) return true;
			var cArgs = new CancelEventArgs();
			RegisteringDependencies?.Invoke(container, cArgs);
			return cArgs.Cancel == false;
		}
	}
}
