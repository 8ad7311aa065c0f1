/*
 * Builds an HTML or XHTML element through chained calls and renders it as text. Attributes and
 * content are not written when they are added: each is stored as a delegate, attributes in one
 * list and content writers in another, and Write replays both lists in the order they were added.
 * Overloads taking a Conditional check its Condition and return the same instance unchanged when
 * it is false, so a chain keeps going. The other overloads funnel into Having(Func) or
 * WithPureContent(Action<TextWriter>), which with MergeWith are the only places the lists grow.
 * Write can be called more than once, and every call rebuilds the attributes and reruns the
 * content writers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Renlerio.Common.AbstractDataTypes;
using Renlerio.Core.Utility;

namespace Renlerio.MPC.Common.UI.Components
{
    /// <summary>
    /// Every builder method except SubstituteWith returns this same instance, so a chain edits one
    /// object rather than producing copies.
    /// </summary>
    public sealed class FluentHtmlElement
    {
        public FluentHtmlElement(string elementName)
        {
            // A null name throws ArgumentException; an empty name is accepted.
            Name = elementName ?? throw new ArgumentException("elementName must contain a value.");
            // Void status is fixed here by a case-sensitive set lookup, so "br" is void but "BR"
            // is not and may then take content.
            _mustBeEmpty = _emptyElements.Contains(elementName);
        }

        public string Name { get; }

        private readonly bool _mustBeEmpty;
        /// <summary>
        /// Each builder is invoked anew on every Write, in the order added, and its attribute is
        /// only turned into text then.
        /// </summary>
        private readonly List<Func<FluentXmlAttributeBase>> _attributeBuilders = new List<Func<FluentXmlAttributeBase>>();
        /// <summary>
        /// Write runs these in insertion order. While the list is empty the element has no inner
        /// content, which is what lets XHTML mode self-close it.
        /// </summary>
        private readonly List<Action<TextWriter>> _outputBuilders = new List<Action<TextWriter>>();
        /// <summary>
        /// The flags are tested at the start of Write; None never suppresses rendering.
        /// </summary>
        private ElementCollectionSelection _emptyCollectionRenderExclusion = ElementCollectionSelection.None;

        /// <summary>
        /// For these void elements, content calls throw and Write emits only the opening tag in
        /// either mode.
        /// </summary>
        private static readonly HashSet<string> _emptyElements = new HashSet<string> { "area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "param", "source", "track", "wbr" };
        /* Non-exhaustive list of elements that must never self-close when their content is empty. */
        private static readonly HashSet<string> _mustFullCloseElements = new HashSet<string> { "canvas", "noscript", "script", "span", "template" };

        public FluentHtmlElement Having<TAttribute>(Conditional<TAttribute> conditionalAttribute) where TAttribute : FluentXmlAttributeBase
            => conditionalAttribute.Condition
                ? Having(conditionalAttribute.Value)
                : this;

        public FluentHtmlElement Having<TAttribute>(TAttribute attribute) where TAttribute : FluentXmlAttributeBase
            => Having(attributeBuilder: FluentXmlElement.DefaultAttributeBuilder((FluentXmlAttributeBase)attribute));
        public FluentHtmlElement Having<TAttribute>(Conditional<Func<TAttribute>> conditionalAttributeBuilder) where TAttribute : FluentXmlAttributeBase
            => conditionalAttributeBuilder.Condition
                ? Having(conditionalAttributeBuilder.Value)
                : this;

        public FluentHtmlElement Having<TAttribute>(Func<TAttribute> attributeBuilder) where TAttribute : FluentXmlAttributeBase
        {
            // The cast relies on Func covariance, which is valid because TAttribute is constrained
            // to a reference type. A null builder throws now rather than at Write time.
            _attributeBuilders.Add((Func<FluentXmlAttributeBase>)(attributeBuilder ?? throw new ArgumentNullException(nameof(attributeBuilder))));

            return this;
        }

        public FluentHtmlElement WithContent(Conditional<FluentHtmlElement> conditionalElement)
            => conditionalElement.Condition
                ? WithContent(element: conditionalElement.Value)
                : this;

        public FluentHtmlElement WithContent(FluentHtmlElement element)
            => WithPureContent(outputBuilder: DefaultElementBuilder(element));

        public FluentHtmlElement WithContent(Conditional<Func<FluentHtmlElement>> elementBuilder)
            => elementBuilder.Condition
                ? WithContent(elementBuilder: elementBuilder.Value)
                : this;

        /// <summary>
        /// The builder runs at Write time, not now, and again on each Write; a null builder or a
        /// null result is handed to RenderElement as null.
        /// </summary>
        public FluentHtmlElement WithContent(Func<FluentHtmlElement> elementBuilder)
            => WithPureContent(outputBuilder: writer => writer?.RenderElement(elementBuilder?.Invoke()));

        public FluentHtmlElement WithContent(Conditional<string> content)
            => content.Condition
                ? WithPureContent(contentBuilder: FluentXmlElement.EncodedContentBuilder(content.Value))
                : this;

        public FluentHtmlElement WithContent(string content)
            => WithPureContent(contentBuilder: FluentXmlElement.EncodedContentBuilder(content));

        public FluentHtmlElement WithContent(Conditional<Func<string>> contentBuilder)
            => contentBuilder.Condition
                ? WithContent(contentBuilder: contentBuilder.Value)
                : this;

        /// <summary>
        /// The text is produced lazily at each Write and passed through EncodedContent, whereas
        /// WithPureContent(Func&lt;string&gt;) writes it raw.
        /// </summary>
        public FluentHtmlElement WithContent(Func<string> contentBuilder)
            => WithPureContent(outputBuilder: (writer) => writer?.Write(FluentXmlElement.EncodedContent(contentBuilder?.Invoke())));

        /// <summary>
        /// Writes the string as given with no encoding, so it must already be the intended markup.
        /// </summary>
        public FluentHtmlElement WithPureContent(string content)
            => WithPureContent(outputBuilder: writer => writer?.Write(content));

        public FluentHtmlElement WithPureContent(Conditional<Func<string>> contentBuilder)
            => contentBuilder.Condition
                ? WithPureContent(contentBuilder: contentBuilder.Value)
                : this;

        public FluentHtmlElement WithPureContent(Func<string> contentBuilder)
            => WithPureContent(outputBuilder: (writer) => writer?.Write(contentBuilder?.Invoke()));

        public FluentHtmlElement WithPureContent(Conditional<Action<TextWriter>> outputBuilder)
            => outputBuilder.Condition
                ? WithPureContent(outputBuilder: outputBuilder.Value)
                : this;

        public FluentHtmlElement WithPureContent(Action<TextWriter> outputBuilder)
        {
            // Checked when content is added, so content on a void element fails while the element
            // is being built. A Conditional whose condition is false never reaches here and so
            // does not throw.
            if (_mustBeEmpty) throw new InvalidOperationException($"The element '{Name}' cannot contain content.");

            // A null writer is dropped, so it neither adds content nor stops XHTML self-closing.
            if (outputBuilder != null) _outputBuilders.Add(outputBuilder);

            return this;
        }

        /// <summary>
        /// Only entries whose Condition is true get through; a null sequence adds nothing.
        /// </summary>
        public FluentHtmlElement HavingSome<TAttribute>(IEnumerable<Conditional<TAttribute>> attributes) where TAttribute : FluentXmlAttributeBase
            => HavingAll(attributes: attributes?.Where(attribute => attribute.Condition)?.Select(attribute => attribute.Value)); //Filters out unapplicable Having() statements.

        public FluentHtmlElement HavingAll<TAttribute>(Conditional<Func<IEnumerable<TAttribute>>> attributesBuilder) where TAttribute : FluentXmlAttributeBase
            => attributesBuilder.Condition
                ? HavingAll(attributesBuilder: attributesBuilder.Value)
                : this;

        /// <summary>
        /// Unlike WithAllContent(Func), the sequence is produced now, at call time, not during
        /// Write.
        /// </summary>
        public FluentHtmlElement HavingAll<TAttribute>(Func<IEnumerable<TAttribute>> attributesBuilder) where TAttribute : FluentXmlAttributeBase
            => HavingAll(attributes: attributesBuilder?.Invoke());

        public FluentHtmlElement HavingAll<TAttribute>(IEnumerable<TAttribute> attributes) where TAttribute : FluentXmlAttributeBase
            => HavingAll(attributeBuilders: attributes?.Select(FluentXmlElement.DefaultAttributeBuilder));

        public FluentHtmlElement HavingAll<TAttribute>(IEnumerable<Func<TAttribute>> attributeBuilders) where TAttribute : FluentXmlAttributeBase
        {
            // Each builder goes through Having(Func), so a null entry throws
            // ArgumentNullException.
            attributeBuilders?.ForEach(attributeBuilder => Having(attributeBuilder));

            return this;
        }

        public FluentHtmlElement WithSomeContent(IEnumerable<Conditional<FluentHtmlElement>> elements)
            => WithAllContent(outputBuilders: elements?.Where(element => element.Condition)?.Select(element => DefaultElementBuilder(element.Value)));

        public FluentHtmlElement WithAllContent(Conditional<Func<IEnumerable<FluentHtmlElement>>> elementsBuilder)
            => elementsBuilder.Condition
                ? WithAllContent(elementsBuilder: elementsBuilder.Value)
                : this;

        /// <summary>
        /// The elements are produced at Write time inside one writer delegate. On a void element
        /// this throws even if the builder would yield nothing.
        /// </summary>
        public FluentHtmlElement WithAllContent(Func<IEnumerable<FluentHtmlElement>> elementsBuilder)
            => WithPureContent(outputBuilder: (writer) => elementsBuilder?.Invoke()?.Select(DefaultElementBuilder)?.ForEach(writer.Apply));

        public FluentHtmlElement WithAllContent(IEnumerable<FluentHtmlElement> elements)
            => WithAllContent(outputBuilders: elements?.Select(DefaultElementBuilder));

        public FluentHtmlElement WithAllContent(IEnumerable<Action<TextWriter>> outputBuilders)
        {
            // Each delegate is added through WithPureContent, so on a void element an empty
            // sequence passes but any non-null entry throws; null entries are skipped.
            outputBuilders?.ForEach(outputBuilder => WithPureContent(outputBuilder: outputBuilder));

            return this;
        }

        public FluentHtmlElement MergeWith(Conditional<Func<FluentHtmlElement>> sourceElementBuilder)
            => sourceElementBuilder.Condition
                ? MergeWith(sourceElement: sourceElementBuilder.Value?.Invoke())
                : this;

        /// <summary>
        /// The source element is built immediately, not at Write time.
        /// </summary>
        public FluentHtmlElement MergeWith(Func<FluentHtmlElement> sourceElementBuilder)
            => MergeWith(sourceElement: sourceElementBuilder?.Invoke());

        public FluentHtmlElement MergeWith(Conditional<FluentHtmlElement> sourceElement)
            => sourceElement.Condition
                ? MergeWith(sourceElement: sourceElement.Value)
                : this;

        /// <summary>
        /// Appends the source's delegates after this element's own, so merged attributes come later
        /// within each name group and merged content renders after existing content. The source's
        /// name, void status and exclusion option are not taken. Both elements then hold the same
        /// delegates, but later additions to either list do not reach the other.
        /// </summary>
        public FluentHtmlElement MergeWith(FluentHtmlElement sourceElement)
        {
            if (sourceElement == null)
                return this;
            if (sourceElement == this)
                throw new ArgumentException("Cannot merge an instance upon itself.");

            _attributeBuilders.AddRange(sourceElement._attributeBuilders);
            _outputBuilders.AddRange(sourceElement._outputBuilders);

            return this;
        }

        public FluentHtmlElement SubstituteWith(Conditional<Func<FluentHtmlElement>> nextElementBuilder)
            => nextElementBuilder.Condition
                ? SubstituteWith(nextElementBuilder: nextElementBuilder.Value)
                : this;

        /// <summary>
        /// Returns the builder's result instead of this, so later chained calls act on the new
        /// element; a null builder yields null.
        /// </summary>
        public FluentHtmlElement SubstituteWith(Func<FluentHtmlElement> nextElementBuilder)
            => nextElementBuilder?.Invoke();

        public FluentHtmlElement SubstituteWith(Conditional<FluentHtmlElement> nextElement)
            => nextElement.Condition
                ? SubstituteWith(nextElement.Value)
                : this;

        public FluentHtmlElement SubstituteWith(FluentHtmlElement nextElement)
            => nextElement;

        /// <summary>
        /// Replaces any earlier option rather than combining flags with it.
        /// </summary>
        public FluentHtmlElement UnlessMissing(ElementCollectionSelection option)
        {
            _emptyCollectionRenderExclusion = option;

            return this;
        }

        public string Write(RenderCompatibilityMode renderMode=RenderCompatibilityMode.Html)
        {
            using var stringOut = new StringWriter();
            Write(writer: stringOut, renderMode: renderMode);

            return stringOut.ToString();
        }

        public void Write(TextWriter writer, RenderCompatibilityMode renderMode=RenderCompatibilityMode.Html)
        {
            if (writer == null)
                throw new InvalidOperationException($"No writer for element '{Name}' given.  Cannot write.");

            //Filter item indicates whether the element in question has been assigned any attributes.  Will not occur if no attributes were assigned.
            if ((_emptyCollectionRenderExclusion & ElementCollectionSelection.Attributes) == ElementCollectionSelection.Attributes
                && !_attributeBuilders.Any()) return; //Skip if no Having() methods pertain.
            /* Filter item indicates whether the element in question has been assigned any provided output, regardless of its arity.  Will not occur if no inner content was provided. */
            if ((_emptyCollectionRenderExclusion & ElementCollectionSelection.Content) == ElementCollectionSelection.Content
                && !_outputBuilders.Any()) return; //Skip if no WithContent() or WithAllContent() methods pertain.
            if ((_emptyCollectionRenderExclusion & ElementCollectionSelection.All) == ElementCollectionSelection.All
                && !_attributeBuilders.Any()
                && !_outputBuilders.Any()) return; //Skip if no Having(), WithContent() or WithAllContent() methods pertain.

            /* Terminator indicates whether the element in question can render self-closed versions of its tags.  Will be true only in XHTML mode, when the element has no inner content and is not required to close fully. */
            bool canSelfClose = renderMode == RenderCompatibilityMode.Xhtml && !_outputBuilders.Any() && !_mustFullCloseElements.Contains(Name);
            // Example: two builders that both yield attributes named "class" form one group; the
            // second is merged into the first through MergeWith, and only the first's Write output
            // is kept. Groups keep the order in which each name first appears, and attributes that
            // render to null or empty text are dropped.
            string[] renderedAttributes = _attributeBuilders.Select(attributeBuilder => attributeBuilder())
                                                            .GroupBy(attribute => attribute.Name)
                                                            .Select(group =>
                                                                    {
                                                                        // A GroupBy group always has at least one element,
                                                                        // so this guard does not filter anything in
                                                                        // practice.
                                                                        if (group.FirstOrDefault() is not { } firstItem) return null;

                                                                        group.Skip(1)
                                                                             .ForEachWithIndex((nextItem, _) => firstItem.MergeWith(nextItem));

                                                                        return firstItem.Write();
                                                                    })
                                                            .Where(attribute => !string.IsNullOrEmpty(attribute))
                                                            .ToArray();

            writer.Write("<" + Name);
            if (renderedAttributes.Any()) writer.Write(" " + string.Join(" ", renderedAttributes));
            // Example: XHTML "br" with no content renders "<br />"; HTML mode writes no closing
            // tag for void elements, e.g. "<br>".
            writer.Write((canSelfClose ? " /" : string.Empty) + ">");

            // Void elements stop after the opening tag in both modes, so content that reached them
            // through MergeWith is never written.
            if (canSelfClose || _mustBeEmpty) return;

            // The content writers run in order against this same writer, so nested elements stream
            // straight into the parent's output.
            foreach (var outputBuilder in _outputBuilders)
                outputBuilder(writer);

            // Always emitted when not self-closing, except for void elements.
            writer.Write("</" + Name + ">");
        }

        /// <summary>
        /// Captures the element itself, so changes made to the child after it is added but before
        /// Write still appear in the output.
        /// </summary>
        private static Action<TextWriter> DefaultElementBuilder(FluentHtmlElement element)
            => writer => writer?.RenderElement(element);
    }
}
