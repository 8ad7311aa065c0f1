using System;
using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("Renlerio.Common")]
[assembly: AssemblyDescription("Common code for all Renlerio tools")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Renlerio")]
[assembly: AssemblyProduct("Renlerio.Common")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: AssemblyVersion("8.0.0.0")]
[assembly: AssemblyFileVersion("8.0.0.0")]
[assembly: AssemblyInformationalVersion("8.0.0.0")]
#if NOT_CLS_COMPLIANT
[assembly: CLSCompliant(false)]
#else
[assembly: CLSCompliant(true)]
#endif
[assembly: ComVisible(false)]
