using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace Renlerio.MPC.WinApps.Common.Utility
{
    public static class AssemblyInformation
    {
        public static string GetVersion(Assembly asm)
        {
            return asm.GetName().Version.ToString();
        }

        public static string GetFileVersion(Assembly asm)
        {
            var attribs = getAssemblyAttributes(asm, typeof(AssemblyFileVersionAttribute));

            // An assembly without a file-version attribute yields the text N/A rather than an
            // exception.
            if (!(attribs != null && attribs.Length > 0))
            {
                return "N/A";
            }
            else
            {
                return ((AssemblyFileVersionAttribute)attribs[0]).Version;
            }
        }

        public static string GetTitle(Assembly asm)
        {
            var attribs = getAssemblyAttributes(asm, typeof(AssemblyTitleAttribute));

            if (!(attribs != null && attribs.Length > 0))
            {
                // The fallback is the product name of the running Windows Forms application, which
                // need not belong to the assembly passed in.
                return Application.ProductName;
            }
            else
            {
                return ((AssemblyTitleAttribute)attribs[0]).Title;
            }
        }

        public static string GetCopyright(Assembly asm)
        {
            var attribs = getAssemblyAttributes(asm, typeof(AssemblyCopyrightAttribute));

            if (!(attribs != null && attribs.Length > 0))
            {
                return String.Empty;
            }
            else
            {
                return ((AssemblyCopyrightAttribute)attribs[0]).Copyright;
            }
        }

        public static string GetDescription(Assembly asm)
        {
            var attribs = getAssemblyAttributes(asm, typeof(AssemblyDescriptionAttribute));

            if (!(attribs != null && attribs.Length > 0))
            {
                return String.Empty;
            }
            else
            {
                return ((AssemblyDescriptionAttribute)attribs[0]).Description;
            }
        }

        public static string GetConfiguration(Assembly asm)
        {
            var attribs = getAssemblyAttributes(asm, typeof(AssemblyConfigurationAttribute));

            if (!(attribs != null && attribs.Length > 0))
            {
                // An assembly with no configuration attribute is reported as DEBUG.
                return "DEBUG";
            }
            else
            {
                return ((AssemblyConfigurationAttribute)attribs[0]).Configuration;
            }
        }

        private static Attribute[] getAssemblyAttributes(Assembly asm, Type attribType)
        {
            // Passing false reads attributes from the assembly itself only; an absent attribute
            // gives an empty array, which each caller tests by length.
            return Attribute.GetCustomAttributes(asm, attribType, false);
        }
    }
}
