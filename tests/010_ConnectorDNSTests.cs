using System;
using Autodesk.Revit.DB;
using EnumsD;
using Xunit;

namespace EnvLoader.Tests
{
    public class ConnectorDNSTests
    {
        private static Document Doc(string version, ForgeTypeId unit, ForgeTypeId symbol, double accuracy = 0.01)
        {
            var doc = new Document();
            doc.Application.VersionNumber = version;
            var format = new FormatOptions(unit, accuracy);
            format.SetSymbolTypeId(symbol);
            doc.GetUnits().SetFormatOptions(SpecTypeId.Length, format);
            return doc;
        }

        [Theory]
        [InlineData("2021", false)] // 2021 and earlier read the units the old way
        [InlineData("2022", true)]
        public void TheHelperReadsTheUnitsOfTheDocumentsRelease(string version, bool current)
        {
            var doc = Doc(version, UnitTypeId.Meters, SymbolTypeId.Meter);
            var units = doc.GetUnits();
            Assert.Equal(current ? FunctionD22.GetCurrentUnitForLength(units) : FunctionD21.GetCurrentUnitForLength(units), UnitConversionHelper.GetLengthUnit(doc, units));
            Assert.Equal(current ? FunctionD22.GetCurrentUnitSymbolForLength(units) : FunctionD21.GetCurrentUnitSymbolForLength(units), UnitConversionHelper.GetLengthUnitSymbol(doc, units));
            Assert.Equal(0.01, UnitConversionHelper.GetLengthAccuracy(doc, units));
        }

        public static TheoryData<ForgeTypeId, ForgeTypeId, CurrentLengthUnit, CurrentUnitSymbol> Units => new TheoryData<ForgeTypeId, ForgeTypeId, CurrentLengthUnit, CurrentUnitSymbol>
        {
            { UnitTypeId.Millimeters, SymbolTypeId.Mm, CurrentLengthUnit.Millimeters, CurrentUnitSymbol.Millimeter },
            { UnitTypeId.FeetFractionalInches, null, CurrentLengthUnit.FeetFractionalInches, CurrentUnitSymbol.None },
            { UnitTypeId.UsSurveyFeet, SymbolTypeId.Usft, CurrentLengthUnit.UsfSurveyFeet, CurrentUnitSymbol.Usft },
        };

        [Theory]
        [MemberData(nameof(Units))]
        public void CurrentHostsReportTheLengthUnitAndItsSymbol(ForgeTypeId unit, ForgeTypeId symbol, CurrentLengthUnit expectedUnit, CurrentUnitSymbol expectedSymbol)
        {
            var doc = Doc("2025", unit, symbol);
            var connector = new ConnectorDNS.ConnectorD(doc);
            Assert.Equal(expectedUnit, connector.GetCurrentUnitForLength(doc.GetUnits()));
            Assert.Equal(expectedSymbol, connector.GetCurrentUnitSymbolForLength(doc.GetUnits()));
        }

        public static TheoryData<ForgeTypeId, CurrentLengthUnit> OldUnits => new TheoryData<ForgeTypeId, CurrentLengthUnit>
        {
            { UnitTypeId.Meters, CurrentLengthUnit.Meters },
            { UnitTypeId.Millimeters, CurrentLengthUnit.Millimeters },
            { UnitTypeId.FeetFractionalInches, CurrentLengthUnit.FeetFractionalInches },
        };

        [Theory]
        [MemberData(nameof(OldUnits))]
        public void OldHostsReportTheLengthUnitOfTheDisplayUnits(ForgeTypeId unit, CurrentLengthUnit expected)
        {
            Assert.Equal(expected, FunctionD21.GetCurrentUnitForLength(Doc("2021", unit, null).GetUnits()));
        }

        [Fact]
        public void AReleaseThatIsNoNumberIsRefused()
        {
            var doc = Doc("2025", UnitTypeId.Meters, SymbolTypeId.Meter);
            doc.Application.VersionNumber = "2025.1";
            Assert.Throws<FormatException>(() => UnitConversionHelper.GetLengthUnit(doc, doc.GetUnits()));
        }
    }
}
