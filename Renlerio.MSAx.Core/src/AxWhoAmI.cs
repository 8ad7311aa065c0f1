using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Utility;
using Renlerio.MPC.Common.Integration.MSAx;

namespace Renlerio.MSAx.Core
{
	public sealed class AxWhoAmI
	{
		/// <summary>
		/// Null means role information has not been loaded yet. This is different from an empty
		/// list, which means the user has no roles.
		/// </summary>
		private List<AxRole> _roles;

		public AxWhoAmI(string userId, bool isDisabled, AxIdentifier identifier, string userLogin, string fullName, string company)
		{
			UserId = userId;
			Identifier = identifier;
			IsDisabled = isDisabled;

			UserLogin = userLogin;
			FullName = fullName;
			Company = company;
		}

		/// <summary>
		/// The user ID in AX. Not the user login.
		/// </summary>
		public string UserId { get; }

		public AxIdentifier Identifier { get; }

		public bool IsDisabled { get; }

		/// <summary>
		/// UserLogin is "Admin" for "Administration".
		/// </summary>
		public string UserLogin { get; }

		public string FullName { get; }

		public string Company { get; }

		/// <summary>
		/// Reading Roles sets an empty list, which makes HasRoleInformation true even though
		/// nothing was loaded.
		/// </summary>
		public List<AxRole> Roles => _roles ?? (_roles = new List<AxRole>());

		/// <summary>
		/// Passing null resets the state to "not loaded".
		/// </summary>
		public void SetRoles(List<AxRole> roles)
		{
			_roles = roles;
		}

		/// <summary>
		/// Loading role information can take its time, therefore you can use this to
		/// determine whether this information was previously gathered.
		/// </summary>
		public bool HasRoleInformation => _roles != null;

		public bool HasRole(string roleId)
		{
			// Id comparison is exact and case-sensitive. Name matching instead goes through
			// AreEqual.
			return Roles.Any(r => r.Id == roleId);
		}

		public bool HasAnyRole(IEnumerable<string> roleIds)
		{
			return roleIds.Any(HasRole);
		}

		public bool HasRoleName(string roleName)
		{
			return Roles.Any(r => r.Name.AreEqual(roleName));
		}

		public bool HasAnyRoleName(IEnumerable<string> roleNames)
		{
			return roleNames.Any(HasRoleName);
		}
	}
}
