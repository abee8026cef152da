using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using ImportList.Common;
using ImportList.Modes;
using ImportList.UI.Views.DataBaseView.ViewEntities;
using ImportList.UI.Views.ViewModels;
using Xunit;
using Parameter = Autodesk.Revit.DB.Parameter;

namespace EnvLoader.Tests
{
    public class ImportListLibraryTests
    {
        private static string TempFile(string name, string text = null)
        {
            var path = Path.Combine(Path.GetTempPath(), "il-" + name);
            if (text != null) File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void ReadTable_CsvTakesTheCommonestDelimiter_QuotedValuesSpanLines_ShortRowsArePadded()
        {
            var table = TableReader.ReadTable(TempFile("points.csv", "x;y;z\n1;\"2;5\";3\n4;\"two\nlines\"\n"));

            Assert.Equal(new[] { "*", "№", "A", "B", "C" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new object[] { false, 0, "1", "2;5", "3" }, table.Rows[1].ItemArray);
            Assert.Equal("two" + System.Environment.NewLine + "lines", table.Rows[2]["B"]);
            Assert.Equal(System.DBNull.Value, table.Rows[2]["C"]);
            Assert.Null(TableReader.ReadTable(TempFile("points.txt", "1;2;3")));
        }

        [Fact]
        public void ReadTable_WorkbookCellsKeepTheirColumnLetters_NumbersGetThreeDecimals()
        {
            var path = TempFile("points.xlsx");
            using (var document = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                var workbook = document.AddWorkbookPart();
                workbook.Workbook = new Workbook();
                var strings = workbook.AddNewPart<SharedStringTablePart>();
                strings.SharedStringTable = new SharedStringTable(new SharedStringItem(new Text("Oak")));
                var sheet = workbook.AddNewPart<WorksheetPart>();
                sheet.Worksheet = new Worksheet(new SheetData(new Row(
                    new Cell { CellReference = "A1", DataType = CellValues.SharedString, CellValue = new CellValue("0") },
                    new Cell { CellReference = "C1", CellValue = new CellValue("2.5") })));
                workbook.Workbook.AppendChild(new Sheets(new Sheet { Id = workbook.GetIdOfPart(sheet), SheetId = 1, Name = "Points" }));
            }

            var table = TableReader.ReadTable(path);

            Assert.Equal(new[] { "*", "№", "A", "C" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new object[] { false, 0, "Oak", "2.500" }, table.Rows[0].ItemArray);
        }

        private static EnvCellFromDatabase Cell(Document doc, ElementId id, EnvParameterType type, string value, string name = "p") =>
            new EnvCellFromDatabase { Parameter = new EnvPlantingParameter(doc, name, false) { Id = id, EnvParameterType = type }, Value = value };

        [Fact]
        public void FamilyPosition_ReadsTheCoordinatesInTheDocumentsUnits_SortsTheOtherCellsByParameterKind()
        {
            var doc = new Document();
            using (var transaction = new Transaction(doc, "units"))
            {
                transaction.Start();
                doc.SetUnits(new Units(UnitSystem.Metric));
                transaction.Commit();
            }
            new ImportListController(doc, null, null); // the controller parses through the document's connector
            var row = new EnvDataFromDatabase();
            row.DatabaseRow.Add(Cell(doc, PlantingParameterHelper.CoordinateXId, EnvParameterType.CoordinateParameter, "3048"));
            row.DatabaseRow.Add(Cell(doc, PlantingParameterHelper.CoordinateYId, EnvParameterType.CoordinateParameter, "609.6"));
            var height = Cell(doc, new ElementId(7), EnvParameterType.InstanceParameter, "2");
            var species = Cell(doc, new ElementId(8), EnvParameterType.TypeParameter, "Oak");
            row.DatabaseRow.Add(height);
            row.DatabaseRow.Add(species);

            var position = new FamilyPosition(doc, row);

            Assert.True(position.Position.IsAlmostEqualTo(new XYZ(10, 2, 0))); // no Z column: 0
            Assert.Equal(new[] { height }, position.InstanceParameters);
            Assert.Equal(new[] { species }, position.TypeParameters);

            row.DatabaseRow.RemoveAt(1); // without Y there is no position
            Assert.Null(new FamilyPosition(doc, row).Position);
        }

        [Fact]
        public void DistinctByPlanarPosition_KeepsOnePointPerPlanPosition_TheOneWithTheLargestX()
        {
            var points = new[] { new XYZ(1, 1, 5), new XYZ(1, 1, 2), new XYZ(2, 0, 0), new XYZ(1.0000001, 1, 9) };

            var kept = ViewSupport.DistinctByPlanarPosition(points, 6);

            Assert.Equal(new[] { (2.0, 0.0, 0.0), (1.0000001, 1.0, 9.0) }, kept.Select(p => (p.X, p.Y, p.Z)));
        }

        [Fact]
        public void WarningFilter_ResolvesMissingLoops_RollsBackPointsOffTheSurface()
        {
            var doc = new Document();
            foreach (var id in new[] { BuiltInFailures.SketchFailures.NoLoops, BuiltInFailures.SiteFailures.PointNotInSurface })
                if (FailureDefinition.Find(id) == null)
                    FailureDefinition.CreateFailureDefinition(id, FailureSeverity.Error, "failure");
            doc.Application.FailuresProcessing += WarningFilter.OnFailuresProcessing;
            TransactionStatus Commit(FailureDefinitionId failure)
            {
                using (var transaction = new Transaction(doc, "import"))
                {
                    transaction.Start();
                    doc.PostFailure(new FailureMessage(failure));
                    return transaction.Commit();
                }
            }

            try
            {
                Assert.Equal(TransactionStatus.Committed, Commit(BuiltInFailures.SketchFailures.NoLoops));
                Assert.Equal(TransactionStatus.RolledBack, Commit(BuiltInFailures.SiteFailures.PointNotInSurface));
            }
            finally
            {
                doc.Application.FailuresProcessing -= WarningFilter.OnFailuresProcessing;
            }
        }

        [Fact]
        public void ElevationBases_BasePointSurveyPointAndOriginFirst_ThenTheLevelsFromTheLowest()
        {
            var doc = new Document();
            var basePoint = doc.AddElement(new BasePoint { Category = new Category(BuiltInCategory.OST_ProjectBasePoint) });
            basePoint.AddParameter(new Parameter(new InternalDefinition("Elevation", BuiltInParameter.BASEPOINT_ELEVATION_PARAM), StorageType.Double)).Set(3.0);
            doc.AddElement(new BasePoint { Category = new Category(BuiltInCategory.OST_SharedBasePoint), Position = new XYZ(0, 0, -2) });
            var upper = doc.AddElement(new Level { Name = "Roof", Elevation = 9 });
            var lower = doc.AddElement(new Level { Name = "Ground", Elevation = 0 });

            var bases = ElevationBase.Get(doc);

            Assert.Equal(new[] { "BasePoint", "SurveyPoint", "InternalOrigin", "Level", "Level" }, bases.Select(b => b.ElevationBaseDefinition.ToString()));
            Assert.Equal(new[] { 3.0, -2, 0, 0, 9 }, bases.Select(b => b.Elevation));
            Assert.Same(lower, bases[3].Level);
        }

        [Fact]
        public void ImportMode_LocatingIsRefusedWhileBlocked_ToposolidTypesOnlyForATopographyOfItsOwn()
        {
            var model = new ImportListViewModel(new Document()) { BlockLocateObjects = true };

            model.ImportMode = ImportMode.LocateObjects;
            Assert.Equal(ImportMode.CreateTopography, model.ImportMode);
            Assert.True(model.IsEnabledToposolidTypes);

            model.BlockLocateObjects = false;
            model.ImportMode = ImportMode.LocateObjects;
            Assert.False(model.IsEnabledToposolidTypes);

            model.ImportMode = ImportMode.CreateTopography;
            model.IsStartedFromTopographyTools = true; // the topography tools take the points, not a toposolid
            Assert.False(model.IsEnabledToposolidTypes);
        }

        [Fact]
        public void UnitConverter_ReadsPointsInTheChosenUnit_HasNoUnitsForInches()
        {
            var converter = new DocumentUnitConverter(new Document());

            Assert.True(converter.ConvertPoint(new XYZ(3048, 0, 304.8), ValidatorForBigValues.Modules.clLengthUnit.UnitsName.Milimeter).IsAlmostEqualTo(new XYZ(10, 0, 1)));
            Assert.Equal(UnitTypeId.Centimeters, converter.CreateUnits(ValidatorForBigValues.Modules.clLengthUnit.UnitsName.Santimeter).GetFormatOptions(SpecTypeId.Length).GetUnitTypeId());
            Assert.Null(converter.CreateUnits(ValidatorForBigValues.Modules.clLengthUnit.UnitsName.Inch));
        }

        [Fact]
        public void TextParameter_OffersTheValuesOfTheFamilysOtherTypes_AndItsOwn()
        {
            var doc = new Document();
            var family = doc.AddElement(new Family { Name = "Tree" });
            FamilySymbol Type(Family of, string name, string comment)
            {
                var symbol = doc.AddElement(new FamilySymbol { Name = name, Family = of });
                symbol.AddParameter(new Parameter(new InternalDefinition("Species", BuiltInParameter.INVALID, SpecTypeId.String.Text), StorageType.String) { Id = new ElementId(5) }).Set(comment);
                return symbol;
            }
            var oak = Type(family, "Oak", "Quercus");
            Type(family, "Pine", "Pinus");
            Type(family, "Oak 2", "Quercus");
            Type(doc.AddElement(new Family { Name = "Shrub" }), "Box", "Buxus");

            var own = new EnvPlantingParameter(oak, oak.LookupParameter("Species"), "Quercus");
            var typed = new EnvPlantingParameter(oak, oak.LookupParameter("Species"), "Quercus robur");

            Assert.Equal(DataGridFieldType.ComboBox, own.FieldType);
            Assert.Equal(new[] { "Quercus", "Pinus" }, own.ComboValues);
            Assert.Equal("Quercus", own.СomboBoxText);
            Assert.Equal(new[] { "Quercus", "Pinus", "Quercus robur" }, typed.ComboValues);
        }
    }
}
