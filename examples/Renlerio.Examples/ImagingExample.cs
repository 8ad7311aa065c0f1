using System;
using System.IO;
using Renlerio.Imaging.Lib.Core;
using Renlerio.Imaging.Lib.Core.Device;
using Renlerio.Imaging.Lib.Model;

namespace Renlerio.Examples
{
    /// <summary>
    /// imaging COMPOSITION.xml OUT.png: loads a composition, renders it on the GDI device and
    /// saves it as PNG, the way 001's ImagingRenderer does. Relative image paths in the
    /// composition are read from the composition's folder.
    /// </summary>
    public static class ImagingExample
    {
        public static int Run(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: imaging COMPOSITION.xml OUT.png");
                return 2;
            }

            var input = Path.GetFullPath(args[0]);
            var output = Path.GetFullPath(args[1]);
            Composition composition;
            using (var stream = File.OpenRead(input))
                composition = Composition.Deserialize(stream);

            Environment.CurrentDirectory = Path.GetDirectoryName(input);
            using (var device = new GdiDevice())
            {
                composition.Render(device);
                using (var stream = File.Create(output))
                {
                    var result = device.Save(stream, DeviceImageFormat.Png);
                    Console.WriteLine($"{output}: {result.Width}x{result.Height} pixels");
                }
            }
            return 0;
        }
    }
}
