using System;
using System.Collections.Generic;
using System.Linq;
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
            var prop = new MappedOutboundPropModel(Guid.NewGuid(), Guid.NewGuid(), "new_width", sourcePropId, target, null, null, 0, defaultValue, missing,
                configAggregate, lineAggregate, null, null, true, null);
            var entity = new MappedEntityModel(Guid.NewGuid(), new List<MappedOutboundPropModel> { prop });
            new MappingOutboundSet(Guid.NewGuid(), "MSCrm", "quotedetail", "Line", MappingKind.Collection, new List<MappedEntityModel> { entity });
            return prop;
        }

        private static MappingsValidatorBase validator()
            => MappingsValidatorFactory.GetValidator("MSCrm", (type, prop) => prop, propId => PropertyDataType.Number);

        [Fact]
        public void ValidOutboundMappingPasses()
        {
            var results = validator().ValidateMappedAttribute(mapping("[DIMS.WIDTH]", MappedDataType.Integer, "12", MissingBehavior.DefaultValue,
                AggregateFunction.SUM, AggregateFunction.None)).ToList();

            Assert.Equal(new[] { MappingValidationResult.Success }, results);
        }

        [Fact]
        public void ConflictingAggregatesAndBadDefaultAreErrors()
        {
            var results = validator().ValidateMappedAttribute(mapping("[DIMS.WIDTH]", MappedDataType.Integer, "wide", MissingBehavior.DefaultValue,
                AggregateFunction.SUM, AggregateFunction.COUNT)).ToList();

            Assert.Equal(2, results.Count);
            Assert.All(results, r => Assert.Equal(ValidationResultType.Error, r.ResultType));
            Assert.Contains(results, r => r.ErrorMessage.Contains("both line level and configuration level"));
            Assert.Contains(results, r => r.ErrorMessage.Contains("Unable to convert default value 'wide'"));
        }

        [Fact]
        public void DefaultWithoutDefaultBehaviorOnlyWarns()
        {
            var results = validator().ValidateMappedAttribute(mapping("WIDTH", MappedDataType.String, "0", MissingBehavior.Skip,
                AggregateFunction.None, AggregateFunction.None)).ToList();

            var warning = Assert.Single(results);
            Assert.Equal(ValidationResultType.Warning, warning.ResultType);
            Assert.Contains("will not be applied", warning.ErrorMessage);
        }
    }
}
