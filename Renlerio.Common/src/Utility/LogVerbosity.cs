using System;

namespace Renlerio.Common.Utility
{
	/// <summary>
	/// Describes verbosity level to be used by the logging subsystem.
	/// </summary>
	/// <remarks>
	/// Flags are combined using either Or operators, but they also are mask value groups;
	/// so you can use the appropriate mask with a flag to clear out values then set a new value.
	/// --
	/// Tip: To set a group value in an existing flag, first clear out the group using a negative mask value and the providing the bitwise or to set a new value. To set a flag: (Flags &amp; ~0xF0) | Flags.FullTrace.
	/// </remarks>
	[Flags]
	public enum LogVerbosity
	{
		/// <summary> Records no header information. </summary>
		NoHeader			= 0x0000,

		/// <summary> Adds a simple header. </summary>
		SimpleHeader		= 0x0001,

		/// <summary> Adds a complete header. </summary>
		FullHeader			= 0x0003,

		/// <summary> Header mask. </summary>
		AllHeaderMask		= 0x0003,

		/// <summary> Records no exception trace information. </summary>
		NoExceptionTrace	= 0x0000,

		/// <summary> Records no "inner" exceptions in full exception trace. </summary>
		OneLevelExceptionTrace	= 0x0010,

		/// <summary> Records no "inner" exceptions in full exception trace; does not include stack trace. </summary>
		ShortExceptionTrace	= 0x0030,

		/// <summary> Records "inner" exceptions up to 4 in full exception trace. </summary>
		MediumExceptionTrace= 0x0070,

		/// <summary> Records all exception detail, including all "inner" exceptions. </summary>
		FullExceptionTrace	= 0x00F0,

		/// <summary> Exception trace mask. </summary>
		AllExceptionTraceMask = 0x00F0,

		/// <summary> Records no loaded assembly info. </summary>
		NoLoadedAssemblies	= 0x0000,

		/// <summary> Adds loaded assembly information. </summary>
		LoadedAssemblies	= 0x0100,

		/// <summary> Loaded assembly mask. </summary>
		AllLoadedAssembliesMask = 0x0100,

		/// <summary> Do not record any stack trace info. </summary>
		NoCallStackTrace	= 0x0000,

		/// <summary> Adds summary Renlerio-method call stack entries. </summary>
		RenlerioOnlyCallStackTrace = 0x1000,
		
		/// <summary> Adds full call stack entries. </summary>
		FullCallStackTrace	= 0x3000,

		/// <summary> Call stack mask. </summary>
		AllCallStackTraceMask = 0x3000,

		/// <summary> Do not record web config info. </summary>
		NoWebSettings		= 0x0000,

		/// <summary> Add a simple web.config (settings) info. </summary>
		SimpleWebSettings	= 0x100000,

		/// <summary> Add basic web.config (settings and handlers) info. </summary>
		BasicWebSettings	= 0x300000,

		/// <summary> Add complete web.config (settings, handlers, and assemblies) info. </summary>
		FullWebSettings		= 0x700000,

		/// <summary> Web settings mask. </summary>
		AllWebSettingsMask	= 0x700000,

		/// <summary> All "and off" bits mask. </summary>
		AllOptionsMask		= 0x31F3,

		/// <summary> No features; equivalent to "Off." </summary>
		None				= NoHeader | NoExceptionTrace | NoLoadedAssemblies | NoCallStackTrace | NoWebSettings,

        /// <summary> Header only. </summary>
        HeaderOnly          = NoHeader | NoExceptionTrace | NoLoadedAssemblies | NoCallStackTrace | NoWebSettings | SimpleHeader,

		/// <summary> Minimal (simple header, one level of exceptions, summary call stack, and simple web settings) feature. </summary>
		Minimal				= 0x101011,

		/// <summary> Short (short exception trace with header, summary call stack, and simple web settings) feature. </summary>
		Short				= 0x101031,

		/// <summary> Medium (medium exception trace with header, summary call stack, and simple web settings) feature. </summary>
		Medium				= 0x101071,

		/// <summary> Standard (full exception trace with full header, summary call stack, and simple web settings) feature. </summary>
		Standard			= 0x1010F3,

		/// <summary> Complete (all features) feature. </summary>
		Complete			= 0x7031F3,
		Default = Standard,
		Normal = Standard,
		Informational = Short,
		High = Complete,
		Verbose = Complete,
		Detailed = Complete,
		Debug = Complete,
		Header = HeaderOnly,
		Simple = SimpleHeader,
		Complex = FullHeader,
		ExceptionLevel1 = OneLevelExceptionTrace,
		ExceptionLevel2 = ShortExceptionTrace,
		ExceptionLevel3 = MediumExceptionTrace,
		ExceptionLevel4 = FullExceptionTrace,
		RenlerioStackTrace = RenlerioOnlyCallStackTrace,
		FullStackTrace = FullCallStackTrace,
		Basic = Minimal,
		Details = FullExceptionTrace,
		Diagnostic = FullCallStackTrace
	}

}
