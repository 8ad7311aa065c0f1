/*
 * Checks the identifier types of the data-access layer. Series, model and variant identifiers
 * chain onto a publish set and compare by their ids with case ignored, with the publish set taking
 * part in equality. Placeholder identifiers report themselves as unresolved.
 */
using System;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Xunit;

namespace Renlerio.Core.Mpc.DataAccess.Tests
{
    public class IdentifierTests
    {
        /// <summary>
        /// Publish set number 3 is shared by every identifier in these tests, so only the ids
        /// differ between them.
        /// </summary>
        static readonly PublishSetIdentifier PubSet = new PublishSetIdentifier(3, new Guid("11111111-2222-3333-4444-555555555555"), "Live");

        [Fact]
        public void IdentifiersCompareCaseInsensitivelyWithinTheirPublishSet()
        {
            var series = new SeriesIdentifier(PubSet, "CHAIRS");
            var model = new ModelIdentifier(series, "M100");
            var variant = new ModelVariantIdentifier(model, "RED");

            // Ids differing only in letter case are equal and hash alike, through the whole
            // series-to-model chain.
            Assert.True(new ModelIdentifier(new SeriesIdentifier(PubSet, "chairs"), "m100") == model);
            Assert.Equal(model.GetHashCode(), new ModelIdentifier(new SeriesIdentifier(PubSet, "Chairs"), "M100").GetHashCode());
            // The GUID is the same but the number is 4, and the identifiers differ, so the publish
            // set number is part of the identity.
            Assert.False(new SeriesIdentifier(new PublishSetIdentifier(4, PubSet.PublishSetGuid, "Other"), "CHAIRS") == series);
            Assert.NotEqual<ModelIdentifier>(model, new ModelIdentifier(series, "M200"));

            // ToString gives only the identifier's own id, not its parents'.
            Assert.Equal("CHAIRS", series.ToString());
            Assert.Equal("M100", model.ToString());
            Assert.Equal("RED", variant.ModelVariantId);
            Assert.Equal("M100", variant.ModelId);
            Assert.False(variant.Unresolved);
        }

        [Fact]
        public void UnspecifiedAndTemplateIdentifiersAreUnresolved()
        {
            Assert.True(SeriesIdentifier.Unspecified.Unresolved);
            Assert.True(new PublishSetIdentifier(-7, Guid.Empty, "x").Unresolved);
            // ControlName is the last segment of the template path.
            var template = new TemplateIdentifier(PubSet, @"Templates/Series/Main.ascx");
            Assert.Equal("Main.ascx", template.ControlName);
            Assert.False(template.Unresolved);
            Assert.True(new TemplateIdentifier(PubSet, "").Unresolved);
            Assert.True(PublishSetIdentifier.DesignStudioPublishSetIdentifier.IsDesignStudioDb());
        }
    }
}
