namespace Renlerio.MPC.Common.Integration
{
	using Core.Mpc.DataAccess;
	using Core.Network;
	using System;
	using System.Linq;
	using System.Net;
	using System.Xml.Serialization;

	/// <summary>
	/// This class exists for the sole purpose of making it easier to write generic
	/// "remote target" features. The big reason for doing this is the fact that
	/// each site might have a different set of credentials depending on what that
	/// target site is. For example, a remote customer site might use CMDTYPEs, while
	/// an ERP system might ALSO use CMDTYPEs, but to different databases. Each one
	/// has a different set of inputs required and thus different methods used to
	/// "update remote sites", which would include the SQL that must be run and the
	/// credentials used. The "caller" does NOT know what the requirements may be,
	/// but this class does - and there is an appropriate derived class for each
	/// target site.
	/// 
	/// NOW - this is really just the "server side" of the equation. The client side
	/// could be a GUI like the Target Site Tree or just as simply a console app
	/// (for example the eCACSUpdater). A client just calls the appropriate methods
	/// on this class instance to determine "standard" things, then goes on to get
	/// the other info from the user. Examining the derived classes should make it
	/// clear how this works.
	/// 
	/// NOW - since one of the benefits is that a client can ask for storage locations
	/// and then build this list dynamically from this, this means that if we as a team
	/// decide to support, for example, updating a NetSuite site directly (vs. just
	/// leaving advice for the customer to retrieve later), we can add a "MSDyNav",
	/// "NetSuite" and/or a "Salesforce" derived classes to reflect this.
	/// 
	/// This base class doesn't do anything interesting with the credentials, but it
	/// keeps the credentials for those derived classes who can use the credentials
	/// for themselves. This is the primary reason that the clone is needed.
	/// </summary>
	[XmlInclude(typeof(MSCrm.MSCrmIntegration))]
	[XmlInclude(typeof(MSNav.MSNavIntegration))]
	[XmlInclude(typeof(MSAx.MSAxIntegration))]
	[XmlInclude(typeof(NetSuite.NetSuiteIntegration))]
	[XmlInclude(typeof(Salesforce.SalesforceIntegration))]
	[XmlInclude(typeof(NetworkCredential))]
	public abstract class TargetSiteIntegrationBase : ICloneable
	{
		#region Properties

		/// <summary>
		/// Gets the friendly name that is displayed to the user
		/// </summary>
		public abstract string FriendlyName { get; }

		/// <summary>
		/// Abstract so that each target system declares its own proxy credential storage. It stays
		/// serialized, unlike the members marked XmlIgnore below, so it travels with the site file.
		/// </summary>
		public abstract ProxyCredential ProxyCredential { get; set; }

		/// <summary>
		/// The base reports no OAuth client id and rejects any assignment with
		/// NotSupportedException. Only derived classes that override this may be given a value, and
		/// XmlIgnore keeps it out of the saved XML.
		/// </summary>
		[XmlIgnore]
		public virtual Guid? OAuthClientId { get => null; set => throw new NotSupportedException(); }

		/// <summary>
		/// Null here means the target has no root URL. XmlIgnore means any override is computed and
		/// never read from or written to the site file.
		/// </summary>
		[XmlIgnore]
		public virtual string RootUrl => null;

		#endregion

		#region Methods
		/// <summary>
		/// When overridden, this initializes the settings from the server/services
		/// role. This can include such things as encrypted credentials. It should
		/// not be called with the Target Site Maintenance tool.
		/// </summary>
		/// <param name="rootRenlerioPath">The path under which the system operates</param>
		public abstract void InitFromConfig(string rootRenlerioPath);

		/// <summary>
		/// Allows the caller to specify whether or not redirecting via credentials
		/// is supported.
		/// </summary>
		public abstract bool SupportsDatabaseRedirection { get; }

		/// <summary>
		/// For certain target site model integrations, you can determine what the actual
		/// target site is based upon looking at the model itself. This method does exactly
		/// that, given any requested credentials. Note that the credentials may be encrypted.
		/// This will raise an exception on any errors (such as database not found, security
		/// privileges, etc)
		/// </summary>
		/// <param name="creds">The database credentials. NOTE that these are passed
		/// at the call, as we do not -NECESSARILY- retrieve this "live" info from
		/// the sites from but from the CMClient</param>
		/// <param name="commandTimeout">The command timeout that shoud be used</param>
		/// <param name="targetDbServer">(Output) The server name as it should be
		/// re-specified in the future</param>
		/// <param name="targetDbName">(Output) The database name as it should be re-specified
		/// in the future</param>
		public abstract void RetrieveTargetDatabaseInfo(DatabaseCredentials creds, int commandTimeout,
			out string targetDbServer, out string targetDbName);

		/// <summary>
		/// The base accepts every configuration. Derived classes override this to check their own
		/// required inputs before a site is used or saved.
		/// </summary>
		public virtual TargetSite.ValidateResult Validate()
		{
			return TargetSite.ValidateResult.Success;
		}
		#endregion

		#region ICloneable Members

		/// <summary>
		/// Since this cannot be autogenerated in a base/derived class scenario, this
		/// forces each of the derived classes to define this, but does allow less
		/// work when deriving from the base classes (instances of which are called
		/// internally in our product as wrapping around the derived classes).
		/// </summary>
		/// <returns></returns>
		public abstract TargetSiteIntegrationBase Clone();

		/// <summary>
		/// The explicit interface member forwards to the typed abstract Clone, so ICloneable
		/// callers get the same deep copy, credentials included, that each derived class defines.
		/// </summary>
		object ICloneable.Clone()
		{
			return Clone();
		}
		#endregion
	}
}
