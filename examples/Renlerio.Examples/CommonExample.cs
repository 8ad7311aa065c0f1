using System;
using System.IO;
using Renlerio.Common.Utility;

namespace Renlerio.Examples
{
    /// <summary>
    /// common compress FILE: compresses the file's text with CompressionUtil (BZip2, Base64),
    /// checks that it decompresses to the same text and prints the sizes.
    /// </summary>
    public static class CommonExample
    {
        public static int Run(string[] args)
        {
            if (args.Length != 2 || args[0] != "compress" || !File.Exists(args[1]))
            {
                Console.Error.WriteLine("usage: common compress FILE");
                return 2;
            }

            string text = File.ReadAllText(args[1]);
            CompressionResult result = CompressionUtil.CompressToBase64(text, out string packed);
            Console.WriteLine("result:     " + result);
            if (result == CompressionResult.Failure) return 1;

            bool same = CompressionUtil.Decompress(Convert.FromBase64String(packed), out string unpacked) && unpacked == text;
            Console.WriteLine("characters: {0} -> {1} (Base64)", text.Length, packed.Length);
            Console.WriteLine("round trip: " + (same ? "identical" : "DIFFERENT"));
            return same ? 0 : 1;
        }
    }
}
