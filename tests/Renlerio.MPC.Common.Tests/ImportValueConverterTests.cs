/*
 * Checks that ImportValueConverter reads a Number cell with the culture it is given rather than
 * the current one.
 */
using System.Globalization;
using FarPoint.Web.Spread;
using Renlerio.MPC.Common.StateManagement;
using Renlerio.MPC.Common.WebUpload;
using Xunit;

namespace Renlerio.MPC.Common.Tests
{
    /// <summary> Web upload (M22): a sheet cell's text converted to the target property's type. </summary>
    public class ImportValueConverterTests
    {
        [Fact]
        public void ADecimalCommaFromAUserWithACommaCultureIsNotReadAsAGroupSeparator()
        {
            var culture = CultureInfo.CurrentCulture;
            // Under en-US the comma is a group separator, so "1,5" read with the current culture
            // would not be 1.5.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try
            {
                var cell = new SheetView().Cells[0, 0];
                cell.Value = "1,5";
                // The de-DE culture passed here reads the comma as the decimal separator.
                var converter = ImportValueConverter.GetValueConverter(new TargetCatPropInfo { DataType = PropertyDataType.Number }, new CultureInfo("de-DE"));
                Assert.Equal(1.5, converter.Convert(cell));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
