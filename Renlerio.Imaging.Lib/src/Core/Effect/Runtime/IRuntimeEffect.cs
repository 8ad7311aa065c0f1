/*
 * Contract for a disposable effect that renders onto a device layer within an area and reports
 * success.
 */
using System;
using Renlerio.Imaging.Lib.Core.Device;

namespace Renlerio.Imaging.Lib.Core.Effect.Runtime
{
    public interface IRuntimeEffect : IDisposable
    {
        bool Render(RenderDevice device, RenderDevice.ImagingDrawLayer layer, Area renderArea);
    }
}
