/*
 * Spreadsheet function that turns a composition name, an optional image format and two optional
 * query strings into the virtual URL of Imaging.ashx in the configuration handlers folder. The
 * arguments fill one composition query holding one render query, and the query's string form
 * becomes the URL's query string.
 */
using System;
using Renlerio.MPC.Common.Imaging;
using Renlerio.MPC.Common.Integration;
using Renlerio.Imaging.Lib.Core;

namespace Renlerio.MPC.Common.CustomFunctions
{
    internal class CompositeImageUrl : CustomFunctionBase
    {
        public override int MinArgs => 1;
        public override int MaxArgs => 4;

        public override string Name => "CompositeImageUrl";

        public override object Evaluate(object[] args)
        {
            var compositionName = (args[0] ?? string.Empty).ToString();
            var deviceImageFormat = args.Length < 2 ? "PNG" : args[1].ToString();
            var compositionQueryQueryString = args.Length < 3 ? null : args[2].ToString();
            var renderQueryQueryString = args.Length < 4 ? null : args[3].ToString();

            // The format name matches case-insensitively, and an unrecognised name falls back to
            // PNG instead of failing the call.
            if (!Enum.TryParse(deviceImageFormat, true, out DeviceImageFormat imageFormat))
            {
                imageFormat = DeviceImageFormat.Png;
            }

            try
            {
                var query = new ImagingQuery
                {
                    Format = ImageResponseFormat.Image,
                    CompositionQueries = { new ImagingCompositionQuery(compositionQueryQueryString)
                    {
                        CompositionName = compositionName,
                        RenderQueries = { new ImagingRenderQuery(renderQueryQueryString)
                        {
                            ImageFormat = imageFormat
                        }}
                    }}
                };
                return WebPath.GetPath(WebPathEntry.ConfigHandlersFolder, $"Imaging.ashx?{query}", WebPathType.Virtual);
            }
            catch (Exception e)
            {
                // Errors come back as the exception's message text in the cell rather than as a
                // calc error value.
                return e.Message;
            }
        }
    }
}
