/*
 * Builds one XML element by collecting attribute factories and output delegates, and invokes them
 * only when Write runs. Each Conditional overload adds its value only when Condition is true and
 * otherwise returns the element unchanged, so calls can be chained. WithContent passes strings
 * through HtmlEncode, while WithPureContent writes them raw. Nested elements are stored as
 * delegates that render the child into the same writer. UnlessMissing can suppress the whole
 * element when attributes or content are absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.UI.Components
{
    public sealed class FluentXmlElement
    {
        /// <summary>
        /// These factories run again on every Write, so builder delegates are re-evaluated each
        /// time the element is rendered.
        /// </summary>
        private readonly List<Func<FluentXmlAttributeBase>> _attributeBuilders = new List<Func<FluentXmlAttributeBase>>(0);
        private readonly List<Action<TextWriter>> _outputBuilders = new List<Action<TextWriter>>(0);

        /// <summary>
        /// With None, the element is always written, even when it has no attributes and no content.
        /// </summary>
        private ElementCollectionSelection _emptyCollectionRenderExclusion = ElementCollectionSelection.None;

        public FluentXmlElement(string elementName)
        {
            // A null name is rejected with ArgumentException rather than ArgumentNullException.
            Name = elementName ?? throw new ArgumentException($"{nameof(elementName)} must contain a value.");
        }

        public string Name { get; }

        /// <summary>
        /// Adds an attribute to the attribute list.
        /// </summary>
        public FluentXmlElement Having<TAttribute>(Conditional<TAttribute> conditionalAttribute)
            where TAttribute : FluentXmlAttributeBase
            => conditionalAttribute.Condition
                ? Having(conditionalAttribute.Value)
                : this;

        public FluentXmlElement Having<TAttribute>(TAttribute attribute)
            where TAttribute : FluentXmlAttributeBase
            => Having<FluentXmlAttributeBase>(DefaultAttributeBuilder(attribute));

        public FluentXmlElement Having<TAttribute>(Conditional<Func<TAttribute>> conditionalAttributeBuilder)
            where TAttribute : FluentXmlAttributeBase
            => conditionalAttributeBuilder.Condition
            ? Having(conditionalAttributeBuilder.Value)
            : this;

        public FluentXmlElement Having<TAttribute>(Func<TAttribute> attributeBuilder)
            where TAttribute : FluentXmlAttributeBase
        {
            // A null attribute builder throws, whereas WithPureContent silently ignores a null
            // output delegate.
            _attributeBuilders.Add(attributeBuilder ?? throw new ArgumentNullException(nameof(attributeBuilder)));

            return this;
        }

        public FluentXmlElement WithContent(Conditional<FluentXmlElement> conditionalElement)
            => conditionalElement.Condition
            ? WithContent(conditionalElement.Value)
            : this;

        public FluentXmlElement WithContent(FluentXmlElement element)
            => WithPureContent(DefaultElementBuilder(element));

        public FluentXmlElement WithContent(Conditional<Func<FluentXmlElement>> elementBuilder)
            => elementBuilder.Condition
            ? WithContent(elementBuilder.Value)
            : this;

        public FluentXmlElement WithContent(Func<FluentXmlElement> elementBuilder)
            => WithPureContent(writer =>
            {
                if (writer == null)
                {
                    return;
                }

                // A null element from the builder is skipped by RenderElement, so nothing is
                // written for it.
                writer.RenderElement(elementBuilder?.Invoke());
            });

        public FluentXmlElement WithContent(Conditional<string> content)
            => content.Condition
            ? WithPureContent(EncodedContentBuilder(content.Value))
            : this;

        public FluentXmlElement WithContent(string content)
            => WithPureContent(EncodedContentBuilder(content));

        public FluentXmlElement WithContent(Conditional<Func<string>> contentBuilder)
            => contentBuilder.Condition
            ? WithContent(contentBuilder.Value)
            : this;

        public FluentXmlElement WithContent(Func<string> contentBuilder)
            => WithPureContent(writer =>
            {
                if (writer == null)
                {
                    return;
                }

                // EncodedContent turns a null result into an empty string before it is written.
                writer.Write(EncodedContent(contentBuilder?.Invoke()));
            });

        public FluentXmlElement WithPureContent(string content)
            => WithPureContent(writer =>
            {
                if (writer == null)
                {
                    return;
                }

                writer.Write(content);
            });

        public FluentXmlElement WithPureContent(Conditional<Func<string>> contentBuilder)
            => contentBuilder.Condition
            ? WithPureContent(contentBuilder.Value)
            : this;

        public FluentXmlElement WithPureContent(Func<string> contentBuilder)
            => WithPureContent(writer =>
            {
                if (writer == null)
                {
                    return;
                }

                // The builder's result is written unescaped, so any markup it returns reaches the
                // output as is.
                writer.Write(contentBuilder?.Invoke());
            });

        public FluentXmlElement WithPureContent(Conditional<Action<TextWriter>> outputBuilder)
            => outputBuilder.Condition
            ? WithPureContent(outputBuilder.Value)
            : this;

        public FluentXmlElement WithPureContent(Action<TextWriter> outputBuilder)
        {
            if (outputBuilder != null)
            {
                _outputBuilders.Add(outputBuilder);
            }

            return this;
        }

        public FluentXmlElement WithAllContent(IEnumerable<FluentXmlElement> elements)
            => WithAllContent(elements?.Select(DefaultElementBuilder));

        public FluentXmlElement WithAllContent(IEnumerable<Action<TextWriter>> outputBuilders)
        {
            // Null delegates in the sequence are dropped by WithPureContent, not added.
            outputBuilders?.ForEach(outputBuilder => WithPureContent(outputBuilder));
            return this;
        }

        public FluentXmlElement UnlessMissing(ElementCollectionSelection option)
        {
            _emptyCollectionRenderExclusion = option;

            return this;
        }

        /// <summary>
        /// This renders into a StringWriter and returns the text, using the same rules as the
        /// TextWriter overload.
        /// </summary>
        public string Write()
        {
            using (var stringWriter = new StringWriter())
            {
                Write(stringWriter);

                return stringWriter.ToString();
            }
        }

        public void Write(TextWriter writer)
        {
            if (writer == null)
            {
                // Rendering needs a target, so a null writer throws here, naming the element,
                // instead of writing nothing.
                throw new InvalidOperationException($"No writer for element '{Name}' given.  Cannot write.");
            }

            // This counts registered builders, not rendered attributes, so a builder whose
            // attribute writes an empty string still lets the element render.
            if (_emptyCollectionRenderExclusion.HasFlag(ElementCollectionSelection.Attributes)
             && !_attributeBuilders.Any())
            {
                return;
            }

            // The checks are independent: Attributes alone suppresses the element whenever it has
            // no attributes, even if it has content.
            if (_emptyCollectionRenderExclusion.HasFlag(ElementCollectionSelection.Content)
             && !_outputBuilders.Any())
            {
                return;
            }

            if (_emptyCollectionRenderExclusion.HasFlag(ElementCollectionSelection.All)
             && !_attributeBuilders.Any()
             && !_outputBuilders.Any())
            {
                return;
            }


            // An element with no output delegates is written in self-closing form.
            var containsContent = _outputBuilders.Any();
            
            // Attributes are grouped by Name in first-seen order, and each later same-named
            // attribute is merged into the first through MergeWith. For example, two "class"
            // attributes yield one written attribute.
            var attributes = _attributeBuilders
                .Select(attributeBuilder => attributeBuilder.Invoke())
                .GroupBy(attribute => attribute.Name)
                .Select(group =>
                {
                    var firstItem = group.FirstOrDefault();

                    if (firstItem == null)
                    {
                        return null;
                    }

                    group.Skip(1).ForEachWithIndex((nextItem, _) => firstItem.MergeWith(nextItem));

                    return firstItem.Write();
                })
                .Where(attribute => !string.IsNullOrEmpty(attribute))
                .ToArray();

            writer.Write("<" + Name);

            if (attributes.Any())
            {
                writer.Write(" " + string.Join(" ", attributes));
            }

            // For Name "br" with no content this writes "<br />". With content, it writes "<p
            // ...>" and later "</p>".
            writer.Write((containsContent ? string.Empty : " /") + ">");

            if (!containsContent)
            {
                return;
            }

            // Output delegates run in the order they were added, each writing directly into the
            // same writer.
            foreach (var outputBuilder in _outputBuilders)
            {
                outputBuilder(writer);
            }

            writer.Write("</" + Name + ">");
        }

        public static Func<string> EncodedContentBuilder(string value)
        {
            return () => EncodedContent(value);
        }

        /// <summary>
        /// Null becomes an empty string, and other text is HTML-encoded, so "a&lt;b" is written as
        /// "a&amp;lt;b".
        /// </summary>
        public static string EncodedContent(string value) => value != null
            ? System.Web.HttpUtility.HtmlEncode(value)
            : string.Empty;

        public static Func<FluentXmlAttributeBase> DefaultAttributeBuilder(FluentXmlAttributeBase attribute)
        {
            // The returned factory hands back the same attribute instance on every Write.
            return () => attribute;
        }

        private static Action<TextWriter> DefaultElementBuilder(FluentXmlElement element)
        {
            return writer =>
            {
                if (writer == null)
                {
                    return;
                }

                // The child writes itself into the parent's writer at the point where this
                // delegate runs.
                writer.RenderElement(element);
            };
        }
    }
}
