/*
 * Interop declarations for the Windows directory object picker. A DSOP_INIT_INFO pointing to an
 * array of DSOP_SCOPE_INIT_INFO entries is passed to IDsObjectPicker.Initialize; InvokeDialog
 * shows the dialog and hands back a COM IDataObject, from which GetData, described by a FORMATETC,
 * returns the selection list in an STGMEDIUM. The field order and types follow the native layouts,
 * so reordering or retyping fields corrupts the marshaled data.
 */
using System;
using System.Runtime.InteropServices;

namespace Renlerio.MPC.WinApps.Common.DirectoryObjectPicker
{
	[Serializable]
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	internal struct DSOP_SCOPE_INIT_INFO
	{
		/// <summary>
		/// Each cbSize is read by the native side as the size of its structure, so it is set from
		/// Marshal.SizeOf before the call.
		/// </summary>
		public uint cbSize;
		public uint flType;
		public uint flScope;
		[MarshalAs(UnmanagedType.Struct)]
		public DSOP_FILTER_FLAGS FilterFlags;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwzDcName;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwzADsPath;
		/// <summary>
		/// Written back with the result of initializing this particular scope.
		/// </summary>
		public uint hr;
	}

	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
	internal struct DSOP_INIT_INFO
	{
		public uint cbSize;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwzTargetComputer;

		public uint cDsScopeInfos;
		/// <summary>
		/// Points to unmanaged memory holding cDsScopeInfos consecutive DSOP_SCOPE_INIT_INFO
		/// structures, allocated and freed by the caller.
		/// </summary>
		public IntPtr aDsScopeInfos;
		public uint flOptions;
		public uint cAttributesToFetch;
		/// <summary>
		/// Points to an array of cAttributesToFetch wide-string pointers.
		/// </summary>
		public IntPtr apwzAttributeNames;
	}

	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
	internal struct DSOP_FILTER_FLAGS
	{
		public DSOP_UPLEVEL_FILTER_FLAGS Uplevel;
		public uint flDownlevel;
	}

	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
	internal struct DSOP_UPLEVEL_FILTER_FLAGS
	{
		public uint flBothModes;
		public uint flMixedModeOnly;
		public uint flNativeModeOnly;
	}

	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
	internal struct DS_SELECTION
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwzName;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwzADsPath;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwzClass;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwzUPN;
		public IntPtr pvarFetchedAttributes;
		public uint flScopeType;
	}

	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
	internal struct DS_SELECTION_LIST
	{
		/// <summary>
		/// cItems is the number of selections; cFetchedAttributes is the number of attribute values
		/// fetched for each of them.
		/// </summary>
		public uint cItems;
		public uint cFetchedAttributes;
		public DS_SELECTION[] aDsSelection;
	}

	/// <summary>
	/// A ComImport interface is bound by vtable slot after IUnknown's three methods, so the
	/// declared method order must not change.
	/// </summary>
	[ComImport, Guid("0C87E64E-3B7A-11D2-B9E0-00C04FD8DBF7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IDsObjectPicker
	{
		/// <summary>
		/// PreserveSig hands back the HRESULT as an int instead of throwing; negative values are
		/// failures.
		/// </summary>
		[PreserveSig]
		int Initialize(ref DSOP_INIT_INFO pInitInfo);

		[PreserveSig]
		int InvokeDialog(IntPtr HWND, out IDataObject lpDataObject);
	}

	/// <summary>
	/// Bit values; FORMATETC.tymed may combine several of them, while STGMEDIUM.tymed names the one
	/// actually used.
	/// </summary>
	internal enum TYMED
	{
		TYMED_HGLOBAL = 1,
		TYMED_FILE = 2,
		TYMED_ISTREAM = 4,
		TYMED_ISTORAGE = 8,
		TYMED_GDI = 16,
		TYMED_MFPICT = 32,
		TYMED_ENHMF = 64,
		TYMED_NULL = 0,
	}

	internal enum DVASPECT
	{
		DVASPECT_CONTENT = 1,
		DVASPECT_THUMBNAIL = 2,
		DVASPECT_ICON = 4,
		DVASPECT_DOCPRINT = 8,
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct FORMATETC
	{
		public int cfFormat;
		public IntPtr ptd;
		public uint dwAspect;
		/// <summary>
		/// -1 asks for all of the data rather than a single piece.
		/// </summary>
		public int lindex;
		public uint tymed;
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct STGMEDIUM
	{
		public uint tymed;
		/// <summary>
		/// For TYMED_HGLOBAL this is a global memory handle, read through GlobalLock and released
		/// with ReleaseStgMedium.
		/// </summary>
		public IntPtr hGlobal;
		public object pUnkForRelease;
	}

	[ComImport, Guid("0000010e-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IDataObject
	{
		[PreserveSig]
		int GetData(ref FORMATETC pFormatEtc, ref STGMEDIUM b);

		/// <summary>
		/// Without PreserveSig, a failing HRESULT is raised as a COMException.
		/// </summary>
		void GetDataHere(ref FORMATETC pFormatEtc, ref STGMEDIUM b);

		[PreserveSig]
		int QueryGetData(IntPtr a);

		[PreserveSig]
		int GetCanonicalFormatEtc(IntPtr a, IntPtr b);

		[PreserveSig]
		int SetData(IntPtr a, IntPtr b, int c);

		[PreserveSig]
		int EnumFormatEtc(uint a, IntPtr b);

		[PreserveSig]
		int DAdvise(IntPtr a, uint b, IntPtr c, ref uint d);

		[PreserveSig]
		int DUnadvise(uint a);

		[PreserveSig]
		int EnumDAdvise(IntPtr a);
	}
}
