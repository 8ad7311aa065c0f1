using System;
using System.Web;
using Renlerio.Salesforce.Core.Contracts;

namespace Renlerio.Salesforce.Core
{
	/// <summary>The ASP.NET session of the current request.</summary>
	public class HttpUserSessionState : IUserSessionState
	{
		public String GetSessionId()
		{
			return HttpContext.Current?.Session?.SessionID;
		}
	}

	/// <summary>Session variables kept in the ASP.NET session of the current request.</summary>
	public class HttpSessionVariables : ISessionVariables
	{
		public Object this[String name]
		{
			get { return HttpContext.Current?.Session?[name]; }
			set
			{
				var session = HttpContext.Current?.Session;
				if (session == null) throw new InvalidOperationException("No ASP.NET session is available to store '" + name + "'.");
				session[name] = value;
			}
		}
	}
}
