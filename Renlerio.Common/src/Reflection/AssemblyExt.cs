using System;
using System.Diagnostics;
using System.Reflection;

namespace Renlerio.Common.Reflection
{
    [DebuggerStepThrough]
    public static class AssemblyExt
    {
        /// <summary>
        /// Gets a file version string for the assembly.
        /// </summary>
        /// <param name="asm">The assembly to extract data from.</param>
        /// <returns>The string value of the assembly file version.</returns>
        public static string GetFileVersion(this Assembly asm)
        {
            string results;
            try
            {
                object[] attrs = asm.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
                // Without a file version attribute the assembly version is used instead.
                if (attrs.Length == 0)
                {
                    results = asm.GetName().Version.ToString();
                }
                else
                {
                    AssemblyFileVersionAttribute attr = attrs[0] as AssemblyFileVersionAttribute;
                    results = attr != null ? attr.Version : "0.0.0.0";
                }

                return results;
            }
            catch (Exception)
            {
                return "0.0.0.0";
            }
        }
    }
}
