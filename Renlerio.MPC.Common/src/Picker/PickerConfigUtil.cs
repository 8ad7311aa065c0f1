/*
 * Holds the file names of the known picker configuration files and enumerates them; the picker
 * config readers pass these names to their base class to choose what to read.
 */
using System.Collections.Generic;

namespace Renlerio.MPC.Common.Picker
{
    public static class PickerConfigUtil
    {
        /// <summary>
        /// These are static fields rather than constants, so they can be reassigned at runtime.
        /// </summary>
        public static string KnownConfigFile_OptionPicker = "OptionPicker.config";
        public static string KnownConfigFile_Lookup = "Lookup.config";
        public static string KnownConfigFile_ListPicker = "ListPicker.config";
        public static string KnownConfigFile_ModelVariantPicker = "ModelVariantPicker.config";
        public static string KnownConfigFile_InputHelperPicker = "InputHelperPicker.config";
        public static string KnownConfigFile_OptionHelperPicker = "OptionHelperPicker.config";
        public static string KnownConfigFile_OptionQueryPicker = "OptionQueryPicker.config";
        public static string KnownConfigFile_ConfigPicker = "ConfigPicker.config";
        /// <summary>
        /// Yields all eight names in declaration order. As an iterator it reads each field only
        /// when enumerated, so a reassigned field shows up in later enumerations.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> EnumKnownConfigFileNames()
        {
            yield return KnownConfigFile_OptionPicker;
            yield return KnownConfigFile_Lookup;
            yield return KnownConfigFile_ListPicker;
            yield return KnownConfigFile_ModelVariantPicker;
            yield return KnownConfigFile_InputHelperPicker;
            yield return KnownConfigFile_OptionHelperPicker;
            yield return KnownConfigFile_OptionQueryPicker;
            yield return KnownConfigFile_ConfigPicker;
        }
    }
}
