using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DWGR;
using Xunit;

namespace EnvLoader.Tests
{
    public class DWGRTests
    {
        // A drawing with two inserts of the block TREE, the first with two attributes, the second with one.
        private static readonly string[] Dxf =
        {
            "0", "SECTION", "2", "ENTITIES",
            "0", "INSERT", "5", "2A", "2", "TREE", "10", "100.0", "20", "0.0", "30", "0.0", "66", "1",
            "0", "ATTRIB", "2", "HEIGHT", "1", "12.5", "0", "ATTRIB", "2", "SPECIES", "1", "Oak", "0", "SEQEND",
            "0", "INSERT", "5", "2B", "2", "TREE", "10", "300.0", "20", "0.0", "30", "0.0", "66", "1",
            "0", "ATTRIB", "2", "HEIGHT", "1", "7", "0", "SEQEND",
            "0", "ENDSEC", "0", "EOF",
        };

        private static List<Curve> Square(XYZ corner) => new List<Curve>
        {
            Line.CreateBound(corner, corner + new XYZ(2, 0, 0)), Line.CreateBound(corner + new XYZ(2, 0, 0), corner + new XYZ(2, 2, 0)),
            Line.CreateBound(corner + new XYZ(2, 2, 0), corner + new XYZ(0, 2, 0)), Line.CreateBound(corner + new XYZ(0, 2, 0), corner),
        };

        // An import of the drawing file: its geometry holds a two-foot square of its own and two inserts of TREE (a square each).
        private static (UIDocument uidoc, ImportInstance import, ElementType tree) ImportOf(string fileName, bool fileExists)
        {
            var doc = new Document();
            doc.Application.VersionNumber = "2024";
            string path = Path.Combine(Path.GetTempPath(), fileName);
            if (fileExists)
                File.WriteAllLines(path, Dxf);
            else
                File.Delete(path);
            var drawingType = doc.AddElement(new ElementType { Name = fileName, FileReference = new ExternalFileReference(new ModelPath(path)) });
            var tree = doc.AddElement(new ElementType { Name = "TREE" });
            var inserts = new List<GeometryObject>(Square(XYZ.Zero));
            foreach (double x in new[] { 300.0, 100.0 })
                inserts.Add(new GeometryInstance(tree, new GeometryElement(Square(XYZ.Zero)), Transform.CreateTranslation(new XYZ(x, 0, 0))));
            var import = doc.AddElement(new ImportInstance());
            import.ChangeTypeId(drawingType.Id);
            import.Geometry.Add(new GeometryInstance(drawingType, new GeometryElement(inserts), Transform.Identity));
            var uidoc = new UIDocument(doc);
            uidoc.Selection.SetElementIds(new List<ElementId> { import.Id });
            return (uidoc, import, tree);
        }

        [Fact]
        public void DwgCommand_ReadsTheBlocksOfTheSelectedDrawingWithTheAttributesOfItsFile()
        {
            var (uidoc, import, tree) = ImportOf("dwgr_site.dxf", fileExists: true);

            List<clBlocks> blocks = DwgCommand.GetBlocks(uidoc.Document, uidoc.Application, import.Id).OrderBy(b => b.Origin.X).ToList();

            Assert.True(DwgCommand.IsDWGFormat && DwgCommand.IsDWGExists);
            Assert.Equal(new[] { 100.0, 300.0 }, blocks.Select(b => b.Origin.X));
            Assert.All(blocks, b => Assert.Equal(("TREE", tree.UniqueId, 4), (b.Name, b.UniqID, b.iBoundingBox.Count)));
            Assert.True(blocks[0].Center.IsAlmostEqualTo(new XYZ(101, 1, 0)));
            Assert.Equal(new[] { "OriginalBlockName=TREE", "HEIGHT=12.5", "SPECIES=Oak" }, blocks[0].AcadAttributes.Select(a => a.Name + "=" + a.Value));
            Assert.Equal(AttrTypes.Dbl, blocks[0].AcadAttributes[1].Type);
            Assert.Equal("7", blocks[1].AcadAttributes.Single(a => a.Name == "HEIGHT").Value);
        }

        [Fact]
        public void GetBlocks_WithoutTheFileHasNoAttributes_AndADrawingOfAnotherFormatHasNoBlocks()
        {
            var (uidoc, import, _) = ImportOf("dwgr_gone.dwg", fileExists: false);
            List<clBlocks> blocks = DwgCommand.GetBlocks(uidoc.Document, uidoc.Application, import.Id);
            Assert.True(DwgCommand.IsDWGFormat);
            Assert.False(DwgCommand.IsDWGExists);
            Assert.Equal(2, blocks.Count);
            Assert.All(blocks, b => Assert.Empty(b.AcadAttributes));

            var (uidoc2, other, _) = ImportOf("dwgr_site.skp", fileExists: false);
            Assert.Null(DwgCommand.GetBlocks(uidoc2.Document, uidoc2.Application, other.Id));
            Assert.False(DwgCommand.IsDWGFormat);
        }

        [Fact]
        public void TheSettingsWindow_PlacesTheTypeAtEveryBlockOnTheLevel_WithTheBlocksAttributesAsParameters()
        {
            var (uidoc, _, _) = ImportOf("dwgr_place.dxf", fileExists: true);
            Document doc = uidoc.Document;
            var symbol = doc.AddElement(new FamilySymbol { Name = "Oak", Category = new Category(BuiltInCategory.OST_Planting), Family = doc.AddElement(new Family { Name = "Trees" }) });
            var level = doc.AddElement(new Level { Elevation = 0 });
            using (var window = new frmBlocks(uidoc, doc))
            using (var t = new Transaction(doc, "place"))
            {
                t.Start();
                clSettings settings = window.ReadSettings();
                window.PlaceBlocks(settings);
                t.Commit();
                Assert.Equal((symbol.Id, level.Id), (settings.FamilyId, settings.LevelId));
            }

            List<FamilyInstance> placed = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().OrderBy(i => ((LocationPoint)i.Location).Point.X).ToList();
            Assert.Equal(new[] { 100.0, 300.0 }, placed.Select(i => ((LocationPoint)i.Location).Point.X));
            Assert.Equal("Oak", placed[0].LookupParameter("SPECIES").AsString());
            Assert.Equal("TREE", placed[1].LookupParameter("OriginalBlockName").AsString());
        }

        [Fact]
        public void IsBlockType_MatchesEveryGivenAttributeByNameAndValueInAnyCase()
        {
            var block = new clBlocks { AcadAttributes = new List<clAcadAttribute> { new clAcadAttribute { Name = "Species", Value = "Oak" }, new clAcadAttribute { Name = "Height", Value = "7" } } };
            Assert.True(block.IsBlockType(new Dictionary<string, string> { ["SPECIES"] = "oak" }));
            Assert.True(block.IsBlockType(new Dictionary<string, string>()));
            Assert.False(block.IsBlockType(new Dictionary<string, string> { ["Species"] = "Oak", ["Height"] = "8" }));
        }

        [Fact]
        public void MapBlocksAttributes_PairsBlocksAndEntitiesOfOneNameInPositionOrder_AndLeavesExtraBlocksUnmapped()
        {
            clBlocks At(double x, double y) => new clBlocks { Name = "TREE", Origin = new XYZ(x, y, 0) };
            clAcadEntity Entity(double x, double y, string handle) => new clAcadEntity { Name = "tree", X = x, Y = y, Handle = handle, Attributes = new List<clAcadAttribute>() };
            var blocks = new List<clBlocks> { At(5, 9), At(1, 0), At(3, 0) };

            List<clBlocks> mapped = BlockUtils.MapBlocksttributesByCoords(blocks, new List<clAcadEntity> { Entity(30, 0, "B"), Entity(10, 0, "A") });

            Assert.Equal(new[] { "A", "B", null }, mapped.Select(b => b.AcadHandle));
            Assert.Null(mapped[2].AcadAttributes);
        }

        [Fact]
        public void AnAttributeAlreadyBoundForOneCategory_IsWrittenOnAnElementOfAnother()
        {
            var doc = new Document();
            doc.Application.VersionNumber = "2024";
            var tree = doc.AddElement(new FamilyInstance { Category = new Category(BuiltInCategory.OST_Planting) });
            var bench = doc.AddElement(new FamilyInstance { Category = new Category(BuiltInCategory.OST_GenericModel) });
            using (var t = new Transaction(doc))
            {
                t.Start("attributes");
                clParameterManager.SetSharedParameter(tree, "MATERIAL", "Oak", AttrTypes.Str);
                clParameterManager.SetSharedParameter(bench, "MATERIAL", "Teak", AttrTypes.Str);
                t.Commit();
            }

            Assert.Equal(("Oak", "Teak"), (tree.LookupParameter("MATERIAL").AsString(), bench.LookupParameter("MATERIAL")?.AsString()));
        }
    }
}
