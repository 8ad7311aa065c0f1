/*
 * Tests outbound property mappings and their helpers. These cover configuration aggregates
 * evaluated over line-item XML, validation results from the MSCrm validator, and
 * culture-independent option parsing. They also cover a mappings reader keyed by parent entity,
 * and the read-only and dirty-state behavior of entity models. Mappings are built in code and
 * wrapped in an entity and an outbound set before validation. The validator's resolver returns
 * every property unchanged with a Number data type, so only each mapping's own settings decide the
 * results.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Renlerio.MPC.Common.Integration.ConfigObjects;
using Renlerio.Core.Mpc.DataAccess.Identifiers;
using Renlerio.MPC.Common.Integration.PropertyMappings;
using Renlerio.MPC.Common.Integration.PropertyMappings.DataValidation;
using Renlerio.MPC.Common.Integration.PropertyMappings.DataValidation.Results;
using Renlerio.MPC.Common.Integration.PropertyMappings.Objects;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    public class MappingTests
    {
        // An outbound mapping of a quote line entity, placed in its mapping set as the editor does.
        private static MappedOutboundPropModel mapping(string sourcePropId, MappedDataType target, string defaultValue, MissingBehavior missing,
            AggregateFunction configAggregate, AggregateFunction lineAggregate)
        {
            // Only the source reference, target type, default, missing behavior and the two
            // aggregate functions vary; the other constructor arguments stay fixed.
            var prop = new MappedOutboundPropModel(Guid.NewGuid(), Guid.NewGuid(), "new_width", sourcePropId, target, null, null, 0, defaultValue, missing,
                configAggregate, lineAggregate, null, null, true, null);
            var entity = new MappedEntityModel(Guid.NewGuid(), new List<MappedOutboundPropModel> { prop });
            new MappingOutboundSet(Guid.NewGuid(), "MSCrm", "quotedetail", "Line", MappingKind.Collection, new List<MappedEntityModel> { entity });
            return prop;
        }

        private static MappingsValidatorBase validator()
            => MappingsValidatorFactory.GetValidator("MSCrm", (type, prop) => prop, propId => PropertyDataType.Number);

        [Fact]
        public void ConfigurationAggregatesSummarizeAMappedPropertyOverTheLines()
        {
            const string config = @"<mpcconfiguration>
  <lineitem id=""1""><category id=""DIMS""><option id=""A""><property id=""WIDTH"">10</property></option></category>
    <category id=""TOP""><option id=""OAK""><property id=""WIDTH"">wide</property></option></category></lineitem>
  <lineitem id=""2""><category id=""DIMS""><option id=""B""><property id=""WIDTH"">32</property></option></category></lineitem>
</mpcconfiguration>";
            // as ConfigurationDocument evaluates a configuration aggregate: the mapping's source resolved, then summarized
            var navigator = Renlerio.Core.Utility.Xml.XmlCommon.GetNavigator(config);
            // Accepts both the bracketed category-and-property form and a bare property id; the
            // assert fails the test if the source cannot be split.
            string aggregate(string source, AggregateFunction function)
            {
                Assert.True(MappedOutboundProp.TryResolvePropRef(source, out var categoryId, out var propertyId));
                return Integration.PropertyMappings.AggregateHelper.EvaluateAggregate(navigator, function, propertyId, categoryId);
            }

            Assert.Equal("42", aggregate("[DIMS.WIDTH]", AggregateFunction.SUM));
            Assert.Equal("21", aggregate("[DIMS.WIDTH]", AggregateFunction.AVG));
            // without a category every line's categories count; text that is no number is passed over
            Assert.Equal("3", aggregate("WIDTH", AggregateFunction.COUNT));
            // An empty category inside the brackets also matches every category; MAX passes over
            // wide and returns 32.
            Assert.Equal("32", aggregate("[.WIDTH]", AggregateFunction.MAX));
            Assert.Equal("B", aggregate("[DIMS.SalesCode]", AggregateFunction.LAST));
            // No line has TOP.HEIGHT, so the result is the #N/A text rather than null or zero.
            Assert.Equal("#N/A", aggregate("[TOP.HEIGHT]", AggregateFunction.MIN));
            // NONE means no aggregate and yields null.
            Assert.Null(aggregate("[DIMS.WIDTH]", AggregateFunction.NONE));
        }

        [Fact]
        public void ValidOutboundMappingPasses()
        {
            // An Integer target with a default of 12 that converts, and only a configuration-level
            // aggregate, so nothing conflicts.
            var results = validator().ValidateMappedAttribute(mapping("[DIMS.WIDTH]", MappedDataType.Integer, "12", MissingBehavior.DefaultValue,
                AggregateFunction.SUM, AggregateFunction.None)).ToList();

            Assert.Equal(new[] { MappingValidationResult.Success }, results);
        }

        [Fact]
        public void ConflictingAggregatesAndBadDefaultAreErrors()
        {
            var results = validator().ValidateMappedAttribute(mapping("[DIMS.WIDTH]", MappedDataType.Integer, "wide", MissingBehavior.DefaultValue,
                AggregateFunction.SUM, AggregateFunction.COUNT)).ToList();

            // Each fault gives its own error: aggregates are set at both levels, and wide cannot
            // become an Integer.
            Assert.Equal(2, results.Count);
            Assert.All(results, r => Assert.Equal(ValidationResultType.Error, r.ResultType));
            Assert.Contains(results, r => r.ErrorMessage.Contains("both line level and configuration level"));
            Assert.Contains(results, r => r.ErrorMessage.Contains("Unable to convert default value 'wide'"));
        }

        [Fact]
        public void DefaultWithoutDefaultBehaviorOnlyWarns()
        {
            // A default of 0 with Skip as the missing behavior is kept but never used, which
            // counts only as a warning.
            var results = validator().ValidateMappedAttribute(mapping("WIDTH", MappedDataType.String, "0", MissingBehavior.Skip,
                AggregateFunction.None, AggregateFunction.None)).ToList();

            var warning = Assert.Single(results);
            Assert.Equal(ValidationResultType.Warning, warning.ResultType);
            Assert.Contains("will not be applied", warning.ErrorMessage);
        }

        [Fact]
        public void OptionQuantityAndPriceAreReadTheSameUnderACommaCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as decimal separator, so reading 1.5 and 12.50 correctly shows
            // that the option parses them independently of the thread culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var option = new ConfigOption("DESKS", null, "DIMS", 1,
                    XElement.Parse("<option id=\"A\" runtimeId=\"A\" childconfigid=\"9\"><quantity>1.5</quantity><unitprice>12.50</unitprice></option>"), null);
                Assert.Equal((1.5m, 12.50m), (option.Quantity, option.UsedUnitPrice));
            }
            finally
            {
                // Restores the culture so later tests on this thread are not affected.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        // A reader over stored reference entities, one per parent entity, as the database reader returns them.
        private sealed class ParentReader : MappingsReaderBase
        {
            /// <summary>
            /// Publish set 7 and the header kind are fixed. Only reference entities are served, and
            /// each Type is built from the parent id, so a result shows which parent it was read
            /// for.
            /// </summary>
            public ParentReader() : base(new PublishSetIdentifier(7, Guid.NewGuid(), "Bikes"), MappingKind.Header, "quote") { }
            protected override IEnumerable<MappedInboundPropModel> RetrieveInboundProps() => null;
            protected override IEnumerable<MappedRelationshipModel> RetrieveInboundRelationships() => null;
            protected override MappedEntityModel RetrieveMappedEntity(string seriesId) => null;
            protected override IEnumerable<MappedReferenceEntityModel> RetrieveMappedReferenceEntities(string seriesId, Guid parentEntityId)
                => new List<MappedReferenceEntityModel> { new MappedReferenceEntityModel(Guid.NewGuid(), "MSCrm", "account-of-" + parentEntityId, null, null, MappingKind.Reference) };
        }

        [Fact]
        public void ReferenceEntitiesAreReadForEachParentOfASeries()
        {
            var reader = new ParentReader();
            Guid quote = Guid.NewGuid(), order = Guid.NewGuid();

            // Two calls for the same series with different parents each reach
            // RetrieveMappedReferenceEntities with their own parent id.
            Assert.Equal("account-of-" + quote, reader.GetMappedReferenceEntities("CHAIRS", quote).Single().Type);
            Assert.Equal("account-of-" + order, reader.GetMappedReferenceEntities("CHAIRS", order).Single().Type);
        }

        [Fact]
        public void ReadOnlyEntityKeepsItsMappingKind()
        {
            var entity = new MappedEntityModel(Guid.NewGuid(), "MSCrm", "quotedetail", "Line", null, MappingKind.Collection, new List<MappedOutboundPropModel>());

            Assert.Equal(MappingKind.Collection, entity.ToReadOnly().MappingKind);
        }

        [Fact]
        public void ResetDirtyStateCleansAMappingAddedAfterLoading()
        {
            var entity = new MappedEntityModel(Guid.NewGuid(), new List<MappedOutboundPropModel>());
            var prop = new MappedOutboundPropModel(Guid.NewGuid(), Guid.NewGuid());
            // The mapping joins the entity after construction and is then changed, so it is dirty
            // when ResetDirtyState runs.
            entity.Mappings.Add(prop);
            prop.DefaultValue = "12";

            entity.ResetDirtyState();

            // The reset reaches mappings added to the Mappings list, not only those passed to the
            // constructor.
            Assert.False(prop.IsDirty);
        }
    }
}
