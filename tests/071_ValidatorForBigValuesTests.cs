using System.Collections.Generic;
using Autodesk.Revit.DB;
using ValidatorForBigValues;
using ValidatorForBigValues.Enums;
using ValidatorForBigValues.Modules;
using Xunit;

namespace EnvLoader.Tests
{
    public class ValidatorForBigValuesTests
    {
        // Feet in one unit, the conversion the loader's connector hands the validator.
        private static readonly Dictionary<clLengthUnit.UnitsName, double> Feet = new Dictionary<clLengthUnit.UnitsName, double>
        {
            [clLengthUnit.UnitsName.Foot] = 1, [clLengthUnit.UnitsName.Inch] = 1 / 12.0, [clLengthUnit.UnitsName.Meter] = 1 / 0.3048,
            [clLengthUnit.UnitsName.Decimeter] = 0.1 / 0.3048, [clLengthUnit.UnitsName.Centimeter] = 0.01 / 0.3048, [clLengthUnit.UnitsName.Milimeter] = 0.001 / 0.3048,
        };

        private static Validator NewValidator() => new Validator { ConvertMet = (v, from, to) => v * Feet[from.UnitName] / Feet[to.UnitName] };

        [Fact]
        public void BigLengthIsShownInTheProjectUnitAndReadBack()
        {
            var doc = new Document();
            var validator = NewValidator();

            Assert.Equal("3.05 m", validator.Format(doc, doc.GetUnits(), 10, CurrentLengthUnit.Meters, 0.01, CurrentUnitSymbol.None));
            Assert.True(validator.TryParse(doc, doc.GetUnits(), "3,048", CurrentLengthUnit.Meters, out double feet));
            Assert.Equal(10, feet, 6);
        }

        [Fact]
        public void FeetAndInchesAreReadUnderAMetricUnitAndBadTextIsRefused()
        {
            var doc = new Document();
            var validator = NewValidator();

            Assert.True(validator.TryParse(doc, doc.GetUnits(), "-5' 6\"", CurrentLengthUnit.Millimeters, out double feet));
            Assert.Equal(-5.5, feet, 6);
            Assert.False(validator.TryParse(doc, doc.GetUnits(), "five", CurrentLengthUnit.Millimeters, out _));
        }

        [Fact]
        public void ZeroAndLengthsUnderAFootOrAnInch_KeepTheirSign_AndAreReadBack()
        {
            var doc = new Document();
            var validator = NewValidator();

            var shown = validator.Format(doc, doc.GetUnits(), -0.5, CurrentLengthUnit.PoundsAndFractionalInches_Foot_Inch, 1 / 192.0, CurrentUnitSymbol.None);
            Assert.Equal("-0' - 6\"", shown);
            Assert.True(validator.TryParse(doc, doc.GetUnits(), shown, CurrentLengthUnit.PoundsAndFractionalInches_Foot_Inch, out double feet));
            Assert.Equal(-0.5, feet, 6);
            Assert.True(validator.TryParse(doc, doc.GetUnits(), "0", CurrentLengthUnit.PoundsAndFractionalInches_Foot_Inch, out feet));
            Assert.Equal(0, feet);
            Assert.True(validator.TryParse(doc, doc.GetUnits(), "1/2\"", CurrentLengthUnit.FractionalInches_Inch, out feet));
            Assert.Equal(1 / 24.0, feet, 6);
            Assert.True(validator.TryParse(doc, doc.GetUnits(), "1/2\"", CurrentLengthUnit.PoundsAndFractionalInches_Foot_Inch, out feet));
            Assert.Equal(1 / 24.0, feet, 6);
        }

        [Fact]
        public void CommaProjectsShowACommaAndNegativesRoundLikePositives()
        {
            var doc = new Document();
            doc.GetUnits().DecimalSymbol = DecimalSymbol.Comma;

            Assert.Equal("-3,05 m", NewValidator().Format(doc, doc.GetUnits(), -10, CurrentLengthUnit.Meters, 0.01, CurrentUnitSymbol.None));
        }
    }
}
