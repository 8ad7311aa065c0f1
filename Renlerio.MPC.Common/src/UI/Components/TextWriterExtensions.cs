/*
 * Extension methods on TextWriter for rendering FluentXmlElement and FluentHtmlElement instances,
 * singly or in sequences. Null elements are skipped, and a Conditional element renders only when
 * its Condition is true. HTML elements are always written in RenderCompatibilityMode.Html. Apply
 * runs a writer delegate against the writer unless the delegate is null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.UI.Components
{
    public static class TextWriterExtensions
    {
        public static void RenderElement(this TextWriter writer, FluentXmlElement element)
        {
            // A null element writes nothing. A non-null element throws if the writer itself is
            // null.
            element?.Write(writer);
        }

        public static void RenderElement(this TextWriter writer, Conditional<FluentXmlElement> element)
        {
            if (element.Condition)
            {
                // Condition is checked first, and a true condition with a null value still writes
                // nothing.
                element.Value?.Write(writer);
            }
        }

        public static void RenderElements(
            this TextWriter writer,
            IEnumerable<FluentHtmlElement> elements)
            => elements.ForEach(element =>
            {
                // Null entries in the sequence are skipped, and the rest are written in order.
                element?.Write(writer, RenderCompatibilityMode.Html);
            });

        public static void RenderElement(this TextWriter writer, FluentHtmlElement element)
        {
            element?.Write(writer, RenderCompatibilityMode.Html);
        }

        public static void RenderElement(this TextWriter writer, Conditional<FluentHtmlElement> element)
        {
            if (element.Condition)
            {
                element.Value?.Write(writer, RenderCompatibilityMode.Html);
            }
        }

        public static void RenderElements(
            this TextWriter writer,
            IEnumerable<FluentXmlElement> elements)
            => elements.ForEach(element =>
            {
                element?.Write(writer);
            });

        internal static void Apply(
            this TextWriter writer,
            Action<TextWriter> writerDelegate)
        {
            // A null delegate makes this a no-op rather than an error.
            if (writerDelegate == null)
            {
                return;
            }

            writerDelegate(writer);
        }
    }
}
