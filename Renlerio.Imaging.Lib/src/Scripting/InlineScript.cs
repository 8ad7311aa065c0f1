/*
 * Script for single expressions: before parsing, the source gets a leading "return " and a
 * trailing semicolon when missing, so "width * 2" compiles as "return width * 2;".
 */
namespace Renlerio.Imaging.Lib.Scripting
{
    using Core;
    using Core.Serialization;
    using System;
    using System.Text;

    [ValueSerializer(typeof(InlineScriptValueSerializer))]
    public sealed class InlineScript : Script
    {
        public InlineScript()
        {
        }

        public InlineScript(string source) : base()
        {
            Source = source;
        }

        protected override string OnCompile(string source)
        {
            var result = new StringBuilder(source);
            if (!source.StartsWith("return", StringComparison.InvariantCultureIgnoreCase))
                result.Insert(0, "return ");
            if (!source.EndsWith(";", StringComparison.InvariantCultureIgnoreCase))
                result.Append(";");
            return result.ToString();
        }

        public override string ToString()
        {
            // Shows at most the first 16 characters of the source, always followed by an ellipsis;
            // a null source gives "InlineScript: ...".
            return GetType().Name + ": " + Source?.Substring(0, Math.Min(16, Source.Length)) + "...";
        }
    }
}
