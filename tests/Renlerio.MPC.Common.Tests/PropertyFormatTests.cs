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
        public void MoneyAndFractionFormatsRenderAPropertysValue()
        {
            // a property's formats as MasterPropertySet reads them: the designer's mask, or a stored descriptor
            var money = MasterProperty.GetFormat(PropertyDataType.Number, "$#,##0.00;($#,##0.00)", null, "en-US");
            var fraction = MasterProperty.GetFormat(PropertyDataType.Number, null,
                "{\"category\":\"Fraction\",\"data\":\"{\\\"mode\\\":\\\"GivenDenominator\\\",\\\"arg\\\":16,\\\"notation\\\":\\\"Mixed\\\",\\\"reduce\\\":true}\"}", "en-US");

            Assert.IsType<NumberMoneyPropertyFormat>(money);
            // rounded half to even before the mask, negatives in its parentheses
            Assert.Equal("($1,234.56)", MasterProperty.ApplyFormat(-1234.565m, money, null, PropertyDataType.Number));
            Assert.Equal("2 3/16", MasterProperty.ApplyFormat(2.1875, fraction, null, PropertyDataType.Number));
            Assert.Equal("2 1/4", MasterProperty.ApplyFormat(2.25, fraction, null, PropertyDataType.Number));
            Assert.Equal("#DIV/0!", MasterProperty.ApplyFormat("#DIV/0!", money, null, PropertyDataType.Number));
        }

        [Fact]
        public void ACustomPatternRoundsToItsOwnPlacesInACommaDecimalCulture()
        {
            // German writes 1.234,5; the pattern still marks its decimal point with '.'
            var german = new System.Globalization.CultureInfo("de-DE");
            var whole = new NumberCustomPropertyFormat { FormatString = "#,##0" };
            var cents = new NumberCustomPropertyFormat { FormatString = "#,##0.00" };

            Assert.Equal(0, whole.GetRoundingDecimalPlaces(german));
            Assert.Equal(2, cents.GetRoundingDecimalPlaces(german));
            // rounded half to even at the pattern's places before the mask
            Assert.Equal("1.234", MasterProperty.ApplyFormat(1234.5, whole, german, PropertyDataType.Number));
        }

        [Fact]
        public void ANumberFormatWithSixteenDecimalPlacesRendersAValue()
        {
            // the designer's decimal-place spinners go up to 16
            var sixteen = new NumberNumberPropertyFormat { MinDecimalPlaces = 0, MaxDecimalPlaces = 16, FormatString = "0.################" };
            Assert.Equal("2.5", MasterProperty.ApplyFormat(2.5, sixteen, System.Globalization.CultureInfo.InvariantCulture, PropertyDataType.Number));
        }

        [Fact]
        public void AMoneyFormatWithoutASymbolTellsTheClientSo()
        {
            // the designer's "No Symbol" entry stores an empty symbol; null means the culture's symbol
            var noSymbol = new NumberMoneyPropertyFormat { Symbol = string.Empty };
            var cultureSymbol = new NumberMoneyPropertyFormat();

            Assert.Contains("\"s\":\"\"", noSymbol.GetReducedJson());
            Assert.DoesNotContain("\"s\":", cultureSymbol.GetReducedJson());
        }

        [Fact]
        public void AnHtmlElementFormatWithAValuelessAttributeIsWrittenForTheClient()
        {
            var format = new TextHtmlElementPropertyFormat
            {
                TagName = "input",
                Attributes = new System.Collections.Generic.Dictionary<string, object> { { "readonly", null }, { "class", "qty" } },
            };

            var json = format.GetReducedJson();
            Assert.Contains("readonly", json);
            Assert.Contains("qty", json);
        }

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
