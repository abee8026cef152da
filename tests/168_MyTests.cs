using Autodesk.Revit.DB;
using Xunit;

namespace EnvLoader.Tests
{
    public class MyTests
    {
        private static Document MetersDocument(string version)
        {
            var doc = new Document();
            doc.Application.VersionNumber = version;
            var meters = new FormatOptions(UnitTypeId.Meters, 0.01);
            meters.SetSymbolTypeId(SymbolTypeId.Meter);
            doc.GetUnits().SetFormatOptions(SpecTypeId.Length, meters);
            return doc;
        }

        [Fact]
        public void ConnectorFormatsAndParsesLengthsInTheDocumentsUnits()
        {
            var doc = MetersDocument("2025");
            var connector = new clOldConnector(doc);
            Assert.Equal("3.05 m", connector.Format(doc.GetUnits(), InternalUnitType.Length, 10));
            double feet = 0;
            Assert.True(connector.TryParse("3.048", doc.GetUnits(), InternalUnitType.Length, ref feet));
            Assert.Equal(10, feet, 6);
            Assert.Equal(3.048, connector.ConvertFromInternalUnits(doc, 10), 6);
        }

        [Theory]
        [InlineData("2020", "1.23 m")] // before 2022 a metre length keeps the document's accuracy
        [InlineData("2021", "1.23 m")]
        [InlineData("2023", "1.2346 m")]
        public void EachReleaseConvertsBetweenLengthUnitsAndTightensAccuracyForTypedDecimals(string version, string typed)
        {
            var doc = MetersDocument(version);
            var connector = new clOldConnector(doc);
            var units = doc.GetUnits();
            var meters = connector.GetLengthDisplayUnits(units);
            Assert.Equal(1000, connector.Convert(1, meters, new ValidatorForBigValues.Modules.clLengthUnit(ValidatorForBigValues.Modules.clLengthUnit.UnitsName.Milimeter)), 6);
            Assert.Equal(typed, connector.ChangeTextToExternalUnitFormat("1.2346", units, InternalUnitType.Length));
            Assert.Equal(0.01, units.GetFormatOptions(SpecTypeId.Length).Accuracy); // the raised accuracy does not outlive the call
            Assert.Equal("1.2 m", connector.Format(units, InternalUnitType.Length, 1.2 / 0.3048, 0.1));
            Assert.Equal("Meters", connector.GetCurrentUnitForLength(units));
        }

        [Fact]
        public void WholeNumbersAreRoundedWithoutUnitsAndTextThatIsNoNumberFails()
        {
            var doc = MetersDocument("2025");
            var connector = new clOldConnector(doc);
            Assert.Equal("1235", connector.ChangeTextToExternalUnitFormat("1,234.6", doc.GetUnits(), InternalUnitType.IntegerType));
            Assert.Null(connector.ChangeTextToExternalUnitFormat("abc", doc.GetUnits(), InternalUnitType.IntegerType));
            double value = 5;
            Assert.False(connector.TryParse("abc", doc.GetUnits(), InternalUnitType.Length, ref value));
            Assert.Equal("not a number", connector.ChangeTextToExternalUnitFormat("not a number", doc.GetUnits(), InternalUnitType.Length));
        }

        [Fact]
        public void BigLengthsFallBackToTheValidatorWhenTheHostRejectsTheText()
        {
            var doc = MetersDocument("2023");
            var connector = new clOldConnector(doc);
            double feet = 0;
            Assert.True(connector.TryParseBig(doc, "2.5", ref feet));
            Assert.Equal(2.5 / 0.3048, feet, 6);
            Assert.False(string.IsNullOrEmpty(connector.FormatBig(doc, 1000)));
        }
    }
}
