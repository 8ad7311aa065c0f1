using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.DirectoryObjectPicker
{
	/// <summary>
	/// One user, group, computer or contact picked in the Active Directory object picker.
	/// </summary>
	public sealed class DirectoryObject
	{
		public DirectoryObject(string name, string path, string schemaClassName, string upn)
		{
			Name = name;
			Path = path;
			SchemaClassName = schemaClassName;
			Upn = upn;
		}

		public string Name { get; }
		/// <summary>The ADsPath, such as "LDAP://CN=Jane,OU=Sales,DC=example,DC=com" or "WinNT://HOST/jane".</summary>
		public string Path { get; }
		public string SchemaClassName { get; }
		public string Upn { get; }

		public override string ToString() => Name;
	}

	/// <summary>
	/// The Windows object picker (the COM DsObjectPicker of objsel.dll) for users, groups, computers and contacts
	/// of the locations given.
	/// </summary>
	public sealed class DirectoryObjectPickerDialog : CommonDialog
	{
		private static readonly Guid CLSID_DsObjectPicker = new Guid("17D6CCD8-3B7B-11D2-B9E0-00C04FD8DBF7");
		private const string CFSTR_DSOP_DS_SELECTION_LIST = "CFSTR_DSOP_DS_SELECTION_LIST";

		// DSOP_SCOPE_TYPE_*
		private const uint ScopeTargetComputer = 0x1, ScopeUplevelJoinedDomain = 0x2, ScopeDownlevelJoinedDomain = 0x4,
			ScopeEnterpriseDomain = 0x8, ScopeGlobalCatalog = 0x10, ScopeExternalUplevelDomain = 0x20,
			ScopeExternalDownlevelDomain = 0x40, ScopeWorkgroup = 0x80, ScopeUserEnteredUplevel = 0x100, ScopeUserEnteredDownlevel = 0x200;
		// DSOP_SCOPE_FLAG_*
		private const uint ScopeFlagStartingScope = 0x1, ScopeFlagDefaultUsers = 0x40, ScopeFlagDefaultGroups = 0x80,
			ScopeFlagDefaultComputers = 0x100, ScopeFlagDefaultContacts = 0x200;
		// DSOP_FILTER_* (uplevel) and DSOP_DOWNLEVEL_FILTER_*
		private const uint FilterUsers = 0x2, FilterBuiltInGroups = 0x4, FilterWellKnownPrincipals = 0x8,
			FilterAllGroups = 0x10 | 0x20 | 0x40 | 0x80 | 0x100 | 0x200, FilterContacts = 0x400, FilterComputers = 0x800;
		private const uint DownUsers = 0x80000001, DownLocalGroups = 0x80000002, DownGlobalGroups = 0x80000004,
			DownComputers = 0x80000008, DownAllWellKnownSids = 0x80020000;
		private const uint FlagMultiSelect = 0x1;

		private DirectoryObject[] _selected = new DirectoryObject[0];

		public string TargetComputer { get; set; }
		public ObjectTypes AllowedObjectTypes { get; set; } = ObjectTypes.All;
		public ObjectTypes DefaultObjectTypes { get; set; } = ObjectTypes.All;
		public Locations AllowedLocations { get; set; } = Locations.All;
		public Locations DefaultLocations { get; set; } = Locations.None;
		public bool MultiSelect { get; set; }

		public DirectoryObject[] SelectedObjects => _selected;

		public override void Reset()
		{
			TargetComputer = null;
			AllowedObjectTypes = DefaultObjectTypes = ObjectTypes.All;
			AllowedLocations = Locations.All;
			DefaultLocations = Locations.None;
			MultiSelect = false;
			_selected = new DirectoryObject[0];
		}

		protected override bool RunDialog(IntPtr hwndOwner)
		{
			var picker = (IDsObjectPicker)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID_DsObjectPicker, true));
			DSOP_SCOPE_INIT_INFO[] scopes = buildScopes();
			int scopeSize = Marshal.SizeOf(typeof(DSOP_SCOPE_INIT_INFO));
			IntPtr scopeBuf = Marshal.AllocHGlobal(scopeSize * scopes.Length);
			try
			{
				for (int i = 0; i < scopes.Length; i++)
					Marshal.StructureToPtr(scopes[i], scopeBuf + i * scopeSize, false);

				var init = new DSOP_INIT_INFO
				{
					cbSize = (uint)Marshal.SizeOf(typeof(DSOP_INIT_INFO)),
					pwzTargetComputer = string.IsNullOrEmpty(TargetComputer) ? null : TargetComputer,
					cDsScopeInfos = (uint)scopes.Length,
					aDsScopeInfos = scopeBuf,
					flOptions = MultiSelect ? FlagMultiSelect : 0
				};
				Marshal.ThrowExceptionForHR(picker.Initialize(ref init));

				int hr = picker.InvokeDialog(hwndOwner, out IDataObject data);
				Marshal.ThrowExceptionForHR(hr);
				// S_FALSE: the user cancelled.
				if (hr == 1 || data == null)
					return false;

				_selected = readSelections(data).ToArray();
				return true;
			}
			finally
			{
				for (int i = 0; i < scopes.Length; i++)
					Marshal.DestroyStructure(scopeBuf + i * scopeSize, typeof(DSOP_SCOPE_INIT_INFO));
				Marshal.FreeHGlobal(scopeBuf);
				Marshal.ReleaseComObject(picker);
			}
		}

		private DSOP_SCOPE_INIT_INFO[] buildScopes()
		{
			uint up = 0, down = 0, defaults = 0;
			if ((AllowedObjectTypes & ObjectTypes.Users) != 0) { up |= FilterUsers; down |= DownUsers; }
			if ((AllowedObjectTypes & ObjectTypes.Groups) != 0) { up |= FilterAllGroups; down |= DownLocalGroups | DownGlobalGroups; }
			if ((AllowedObjectTypes & ObjectTypes.Computers) != 0) { up |= FilterComputers; down |= DownComputers; }
			if ((AllowedObjectTypes & ObjectTypes.Contacts) != 0) up |= FilterContacts;
			if ((AllowedObjectTypes & ObjectTypes.BuiltInGroups) != 0) up |= FilterBuiltInGroups;
			if ((AllowedObjectTypes & ObjectTypes.WellKnownPrincipals) != 0) { up |= FilterWellKnownPrincipals; down |= DownAllWellKnownSids; }
			if ((DefaultObjectTypes & ObjectTypes.Users) != 0) defaults |= ScopeFlagDefaultUsers;
			if ((DefaultObjectTypes & ObjectTypes.Groups) != 0) defaults |= ScopeFlagDefaultGroups;
			if ((DefaultObjectTypes & ObjectTypes.Computers) != 0) defaults |= ScopeFlagDefaultComputers;
			if ((DefaultObjectTypes & ObjectTypes.Contacts) != 0) defaults |= ScopeFlagDefaultContacts;

			var scopes = new List<DSOP_SCOPE_INIT_INFO>();
			void add(Locations location, uint types)
			{
				if ((AllowedLocations & location) == 0)
					return;
				scopes.Add(new DSOP_SCOPE_INIT_INFO
				{
					cbSize = (uint)Marshal.SizeOf(typeof(DSOP_SCOPE_INIT_INFO)),
					flType = types,
					flScope = defaults | ((DefaultLocations & location) != 0 ? ScopeFlagStartingScope : 0),
					FilterFlags = new DSOP_FILTER_FLAGS
					{
						Uplevel = new DSOP_UPLEVEL_FILTER_FLAGS { flBothModes = up },
						flDownlevel = down
					}
				});
			}
			add(Locations.LocalComputer, ScopeTargetComputer);
			add(Locations.JoinedDomain, ScopeUplevelJoinedDomain | ScopeDownlevelJoinedDomain);
			add(Locations.EnterpriseDomain, ScopeEnterpriseDomain);
			add(Locations.GlobalCatalog, ScopeGlobalCatalog);
			add(Locations.ExternalDomain, ScopeExternalUplevelDomain | ScopeExternalDownlevelDomain);
			add(Locations.Workgroup, ScopeWorkgroup);
			add(Locations.UserEntered, ScopeUserEnteredUplevel | ScopeUserEnteredDownlevel);
			return scopes.ToArray();
		}

		/// <summary>
		/// Reads the DS_SELECTION_LIST the picker puts on its data object: two counts, then the selections.
		/// </summary>
		private static List<DirectoryObject> readSelections(IDataObject data)
		{
			var result = new List<DirectoryObject>();
			var format = new FORMATETC
			{
				cfFormat = DataFormats.GetFormat(CFSTR_DSOP_DS_SELECTION_LIST).Id,
				dwAspect = (uint)DVASPECT.DVASPECT_CONTENT,
				lindex = -1,
				tymed = (uint)TYMED.TYMED_HGLOBAL
			};
			var medium = new STGMEDIUM();
			Marshal.ThrowExceptionForHR(data.GetData(ref format, ref medium));

			IntPtr list = GlobalLock(medium.hGlobal);
			try
			{
				int count = Marshal.ReadInt32(list);
				int itemSize = Marshal.SizeOf(typeof(DS_SELECTION));
				IntPtr first = list + IntPtr.Size;
				for (int i = 0; i < count; i++)
				{
					var s = (DS_SELECTION)Marshal.PtrToStructure(first + i * itemSize, typeof(DS_SELECTION));
					result.Add(new DirectoryObject(s.pwzName, s.pwzADsPath, s.pwzClass, s.pwzUPN));
				}
			}
			finally
			{
				GlobalUnlock(medium.hGlobal);
				ReleaseStgMedium(ref medium);
			}
			return result;
		}

		[DllImport("kernel32.dll")]
		private static extern IntPtr GlobalLock(IntPtr hMem);

		[DllImport("kernel32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool GlobalUnlock(IntPtr hMem);

		[DllImport("ole32.dll")]
		private static extern void ReleaseStgMedium(ref STGMEDIUM pmedium);
	}
}
