using System;
using System.Linq;
using System.Reflection;

namespace Renlerio.Imaging.Lib.Core
{
    internal static class AssemblyExtensions
    {
        /// <summary>
        /// The types of the assembly that can be loaded on this runtime. Types whose base
        /// assembly is missing (the WPF effects where there is no PresentationCore) are left out
        /// instead of failing the whole lookup.
        /// </summary>
        internal static Type[] GetLoadableTypes(this Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types;
            }
            return types.Where(t => t != null && canLoad(t)).ToArray();
        }

        /// <summary>
        /// A type listed as loaded may still fail once its base class or fields are set up.
        /// </summary>
        private static bool canLoad(Type type)
        {
            try
            {
                for (var t = type; t != null; t = t.BaseType)
                {
                    t.GetConstructors();
                    t.GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance);
                }
                // Sets up the field layout, which needs every field's type.
                typeof(ImagingObject).IsAssignableFrom(type);
                return true;
            }
            catch (Exception ex) when (ex is TypeLoadException || ex is System.IO.FileNotFoundException)
            {
                return false;
            }
        }
    }
}
