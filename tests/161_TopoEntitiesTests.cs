using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSketchCurvesDefinesNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IsogypsManagerNS.IsogypsDataFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.LineEqualityComparerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ProjectToleranceNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointsSelectionManagerNS;
using Xunit;

namespace EnvLoader.Tests
{
    /// <summary>
    /// The rules of the topography tool's shared working classes (CommonToolsNS) that its modes rest on.
    /// </summary>
    public class TopoEntitiesTests
    {
        [Fact]
        public void InitialSketchCurvesDefines_GivesTwoEmptyLists_ForAnInvalidIdAndForAnElementThatIsNoTerrain()
        {
            var doc = new Document();
            var wall = doc.AddElement(new Wall());
            // Neither definer is reached for these ids, so none is needed.
            var defines = new InitialSketchCurvesDefines(null, null);

            foreach (var id in new[] { ElementId.InvalidElementId, wall.Id })
            {
                var (curves, loops) = defines.Get(doc, id);
                Assert.Empty(curves);
                Assert.Empty(loops);
            }
        }

        [Fact]
        public void FinishTopoCreatorFactory_GivesNoFinisherForAnInvalidKind()
        {
            Assert.Null(new FinishTopoCreatorFactory().Get(TopoElemType.Invalid));
        }

        [Fact]
        public void ToposolidIsogypsDataFactory_ReadsEachContourRangeOfTheType_AndNothingForAnIdThatIsNoToposolidType()
        {
            var doc = new Document();
            var type = doc.AddElement(new ToposolidType());
            type.GetContourSetting().AddContourRange(0, 10, 0.5, new ElementId(BuiltInCategory.OST_TopographyContours));
            var factory = new ToposolidIsogypsDataFactory();

            var data = Assert.Single(factory.IsogypsData(doc, type.Id, 0, 10));
            Assert.Equal((0d, 10d, 0.5), (data.Start, data.Finish, data.Step));
            Assert.Equal(BuiltInCategory.OST_TopographyContours, data.Category);
            // The stand-in's items carry no ContourType, so each counts as a secondary contour.
            Assert.Equal(IsogypsType.SecondaryContour, data.Type);
            Assert.Empty(factory.IsogypsData(doc, ElementId.InvalidElementId, 0, 10));
        }

        [Fact]
        public void LineEqualityComparer_KeepsOneOfSegmentsThatMatchWithinAMillimetreInEitherDirection()
        {
            var comparer = new RtreeLineEqualityComparerRemoveOnlyOneFromDuplicates(new RectangleCreator(new ProjectTolerance()));
            var a = new XYZ(0, 0, 0);
            var b = new XYZ(1, 0, 0);
            var lines = new List<(XYZ, XYZ)> { (a, b), (b, new XYZ(0.0001, 0, 0)), (b, new XYZ(2, 0, 0)) };

            Assert.Equal(2, comparer.Distinct(lines).Count);
        }

        [Fact]
        public void CellLine_HorizontalRunsAlongX_VerticalAlongY_AtIndexTimesCellSize()
        {
            var horizontal = new CellLine(3, 5, CellLineType.Horizontal).Line;
            var vertical = new CellLine(3, 5, CellLineType.Vertical).Line;

            Assert.True(horizontal.Direction.IsAlmostEqualTo(XYZ.BasisX));
            Assert.True(vertical.Direction.IsAlmostEqualTo(XYZ.BasisY));
            Assert.Equal(15, vertical.Origin.X, 9);
        }
    }
}
