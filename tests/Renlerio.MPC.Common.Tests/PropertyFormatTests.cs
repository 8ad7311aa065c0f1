using System.Text.RegularExpressions;
using Renlerio.MPC.Common.StateManagement;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    public class PropertyFormatTests
    {
        // The validator a property format gets for its validation pattern (a part number such as AB-1234).
        static PropertyValidatorBase partNumber() =>
            PropertyValidatorFactory.Create("PARTNO", @"^[A-Z]{2}-\d{4}$", RegexOptions.None, "Enter a part number such as AB-1234.");

        [Fact]
        public void AnInvalidValueIsRefusedWithTheFormatsMessage()
        {
            Assert.False(partNumber().TryValidate("ab-12", out var message));
            Assert.Equal("Enter a part number such as AB-1234.", message);
        }

        [Fact]
        public void AValidValuePasses()
        {
            Assert.True(partNumber().TryValidate("AB-1234", out var message));
            Assert.Null(message);
        }

        [Fact]
        public void APatternThatTimesOutRefusesTheValue()
        {
            // Catastrophic backtracking runs past the validator's two-second limit.
            var validator = PropertyValidatorFactory.Create("SLOW", @"^(a+)+$", RegexOptions.None, "bad");
            Assert.False(validator.TryValidate(new string('a', 40) + "!", out var message));
            Assert.Null(message);
        }
    }
}
