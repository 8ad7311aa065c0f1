/*
 * Base for WPF shader effects. Render accepts only a WicDevice with its WicDrawLayer, returns
 * false otherwise, and passes them on to the subclass's Render. SetShaderSource loads a compiled
 * pixel shader from a resource embedded in the assembly.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Media.Effects;
using Renlerio.Imaging.Lib.Core.Device;

namespace Renlerio.Imaging.Lib.Core.Effect.Runtime
{
    public abstract class WicRuntimeEffect : ShaderEffect, IRuntimeEffect
    {
        protected abstract bool Render(WicDevice device, WicDevice.WicDrawLayer layer, Area renderArea);


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        protected static void SetShaderSource(PixelShader shader, string shaderFileName)
        {
            var assembly = typeof(Effect);
            // The resource name is the Effect type's namespace, then ".Shader.", then the file
            // name; the stream is disposed once the shader has read it.
            using (Stream stream = assembly.Assembly.GetManifestResourceStream(assembly.Namespace + ".Shader." + shaderFileName))
            {
                shader.SetStreamSource(stream);
            }
        }


        public bool Render(RenderDevice device, RenderDevice.ImagingDrawLayer layer, Area renderArea)
        {
            WicDevice wicDevice = device as WicDevice;
            if (wicDevice == null)
            {
                return false;
            }

            WicDevice.WicDrawLayer wicLayer = layer as WicDevice.WicDrawLayer;
            if (wicLayer == null)
            {
                return false;
            }

            return Render(wicDevice, wicLayer, renderArea);
        }
    }
}
