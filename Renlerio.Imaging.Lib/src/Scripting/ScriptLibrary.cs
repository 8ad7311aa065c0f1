/*
 * Names a script library as an ImagingObject with a single Name property; ScriptEngine's variable
 * definitions skip values of this type.
 */
using Renlerio.Imaging.Lib.Core;

namespace Renlerio.Imaging.Lib.Scripting
{
    public sealed class ScriptLibrary : ImagingObject
    {
        public ScriptLibrary()
        { }

        public ScriptLibrary(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Registered with the SerializationScriptSupportDisabled metadata flag and no change
        /// callback.
        /// </summary>
        public static readonly ImagingProperty NameProperty =
            ImagingProperty.Register(
                "Name",
                typeof(string),
                typeof(ScriptLibrary),
                null, new ImagingPropertyMetadata(ImagingPropertyMetadataFlags.SerializationScriptSupportDisabled));

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }


    }

}
