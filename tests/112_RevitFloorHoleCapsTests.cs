using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitFloorHoleCaps;
using RevitFloorHoleCaps.Entities.CurveSimplifierNS;
using RevitFloorHoleCaps.Entities.Geometry;
using RevitFloorHoleCaps.Entities.Holes;
using RevitFloorHoleCaps.Entities.Holes.Profiles;
using RevitFloorHoleCaps.Entities.Selection;
using RevitFloorHoleCaps.Entities.Transactions;
using Xunit;

namespace EnvLoader.Tests
{
    public class RevitFloorHoleCapsTests
    {
        private static List<Curve> Square(double x, double y, double size)
        {
            var p = new[] { new XYZ(x, y, 0), new XYZ(x + size, y, 0), new XYZ(x + size, y + size, 0), new XYZ(x, y + size, 0) };
            return Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList();
        }

        private static Floor FloorOf(Document doc, List<Curve> outline)
        {
            using (var t = new Transaction(doc, "floor"))
            {
                t.Start();
                var floor = Floor.Create(doc, new List<CurveLoop> { CurveLoop.Create(outline) }, ElementId.InvalidElementId, ElementId.InvalidElementId);
                t.Commit();
                return floor;
            }
        }

        // Loops whose edges cross overlap; loops apart do not.
        [Fact]
        public void OverlapChecker_FindsCrossingEdgesOnly()
        {
            var checker = new OverlapChecker();
            var doc = new Document();

            Assert.True(checker.HasNoOverlaps(doc, new List<CurveLoop> { CurveLoop.Create(Square(0, 0, 10)), CurveLoop.Create(Square(20, 0, 10)) }));
            Assert.False(checker.HasNoOverlaps(doc, new List<CurveLoop> { CurveLoop.Create(Square(0, 0, 10)), CurveLoop.Create(Square(5, 5, 10)) }));
        }

        // Loose edges are chained end to start into loops, an edge drawn the other way round being turned; the orientation
        // helpers give a loop either way round.
        [Fact]
        public void GeometryHelpers_ChainLooseEdgesIntoLoops_AndTurnThem()
        {
            var square = Square(0, 0, 10);
            var loose = new List<Curve> { square[2], square[0].CreateReversed(), square[3], square[1], Square(50, 50, 1)[0] };

            var chains = RevitFloorHoleCaps.GeometryHelpers.ChainCurves(loose);

            var loop = chains.Single(c => c.Count == 4);
            Assert.True(Enumerable.Range(0, 4).All(i => loop[i].GetEndPoint(1).IsAlmostEqualTo(loop[(i + 1) % 4].GetEndPoint(0))));
            Assert.True(RevitFloorHoleCaps.GeometryHelpers.IsClockwise(RevitFloorHoleCaps.GeometryHelpers.ToClockwise(square)));
            Assert.False(RevitFloorHoleCaps.GeometryHelpers.IsClockwise(RevitFloorHoleCaps.GeometryHelpers.ToCounterClockwise(square)));
        }

        // A side offset draws the cap inside its hole: a 10 x 10 hole gives an 8 x 8 cap at offset 1.
        [Fact]
        public void HoleProfile_OffsetDrawsTheCapInsideTheHole()
        {
            var outline = new CurveArray();
            Square(0, 0, 10).ForEach(outline.Append);
            var hole = new HoleProfile(outline);

            Assert.True(hole.MakeOffset(new Document(), 1));
            var cap = Assert.Single(Assert.Single(hole.OffsettedHoleProfiles).GetCurveLoopsForElement());
            Assert.Equal(32, cap.GetExactLength(), 6);
        }

        // A traced run with a doubled point still gives curves that meet end to start, none drawn over another.
        [Fact]
        public void CurveSimplifier_DoubledPointGivesCurvesEndToStart()
        {
            var points = new[] { new XYZ(0, 0, 0), new XYZ(0, 0, 0), new XYZ(1, 0, 0), new XYZ(2, 0, 0), new XYZ(2, 1, 0), new XYZ(2, 2, 0) };

            var curves = new CurveSimplifier().Simplify(new Document(), points);

            Assert.Equal(2, curves.Count);
            Assert.True(curves[0].GetEndPoint(1).IsAlmostEqualTo(new XYZ(2, 0, 0)));
            Assert.True(curves[1].GetEndPoint(0).IsAlmostEqualTo(new XYZ(2, 0, 0)));
        }

        // A cap whose solid has no volume left was eaten by an opening; one with volume, or one that failed before, stays as it is.
        [Fact]
        public void StatusCheck_MarksACapWithoutVolumeAsConsumedByAnOpening()
        {
            var doc = new Document();
            var cap = FloorOf(doc, Square(0, 0, 10));
            var empty = doc.AddElement(new FamilyInstance());
            var check = new FloorHoleCapCreationResultStatusCheck(new RevitElementGeometryFactory());

            Assert.Equal(FloorHoleCapCreationStatus.Success,
                check.Check(doc, new FloorHoleCapCreationResult(cap.Id, ElementId.InvalidElementId, FloorHoleCapCreationStatus.Success)).Status);
            Assert.Equal(FloorHoleCapCreationStatus.GeometryConsumedByOpening,
                check.Check(doc, new FloorHoleCapCreationResult(empty.Id, ElementId.InvalidElementId, FloorHoleCapCreationStatus.Success)).Status);
            Assert.Equal(FloorHoleCapCreationStatus.FailedToCreateShape,
                check.Check(doc, new FloorHoleCapCreationResult(empty.Id, ElementId.InvalidElementId, FloorHoleCapCreationStatus.FailedToCreateShape)).Status);
        }

        // One cap is made over a hole with no topography to align to, and its result is handed back.
        [Fact]
        public void CapsFactory_CreateCap_ReturnsTheCapMadeOverTheHole()
        {
            var doc = new Document();
            var floor = FloorOf(doc, Square(0, 0, 10));
            var outline = new CurveArray();
            Square(4, 4, 2).ForEach(outline.Append);
            var flags = new RevitFloorHoleCaps.RevitVersionReader();
            var factory = new FloorHoleCapsFactory(null, new RevitFloorHoleCaps.Entities.ShapeByTopoFloorAligner.ShapeByTopoAligner(), new FloorHoleCapsElementCreator(new CurveSimplifier(), flags), flags);
            var options = new FloorHoleCapsCreationOptions(doc.AddElement(new FloorType { Name = "Cap" }).Id, doc.AddElement(new Level()).Id, 0, 0, true, -1);

            var result = factory.CreateCap(doc, new RevitFloorHoleCaps.Entities.FloorsFactory(new RevitElementGeometryFactory(), null).Create(floor), new HoleProfile(outline), options);

            Assert.Equal(FloorHoleCapCreationStatus.Success, result.Status);
            Assert.Equal(floor.Id, result.SourceFloorId);
            Assert.IsType<Floor>(doc.GetElement(result.CapId));
        }

        // A point outside an outline away from the origin is outside, and a corner at the origin is no hindrance.
        [Fact]
        public void PointInPolygon_TellsOutsideFromInside_AnywhereInTheModel()
        {
            var inPolygon = new PointInPolygon();

            Assert.False(inPolygon.IsInside(new XYZ(20, 10, 0), CurveLoop.Create(Square(5, 5, 10))));
            Assert.True(inPolygon.IsInside(new XYZ(5, 5, 0), CurveLoop.Create(Square(0, 0, 10))));
        }

        // A hole that the sketch lists before its boundary is still a hole, not a second outline.
        [Fact]
        public void SketchFactory_AHoleListedBeforeItsBoundary_IsNoOuterLoop()
        {
            var doc = new Document();
            Floor floor;
            using (var t = new Transaction(doc, "floor"))
            {
                t.Start();
                floor = Floor.Create(doc, new List<CurveLoop> { CurveLoop.Create(Square(4, 4, 2)), CurveLoop.Create(Square(0, 0, 10)) }, ElementId.InvalidElementId, ElementId.InvalidElementId);
                t.Commit();
            }
            doc.GetElement(floor.SketchId).AddParameter(new Parameter(new InternalDefinition("Host", BuiltInParameter.HOST_ID_PARAM), StorageType.ElementId)).Set(floor.Id);

            var sketch = new RevitFloorHoleCaps.Entities.Sketches.RevitFloorSketchFactory(new PointInPolygon()).Create(floor);

            Assert.Equal(40, Assert.Single(sketch.OuterLoops).GetExactLength(), 6);
        }

        // A loop inside another sorts after it; of two loops apart, the longer comes first.
        [Fact]
        public void NestingOrder_PutsOuterAndLongerLoopsFirst()
        {
            var comparer = new CurveLoopByNestingOrderComparer(new PointInPolygon());
            var outer = CurveLoop.Create(Square(1, 1, 10));
            var inner = CurveLoop.Create(Square(3, 3, 2));
            var apart = CurveLoop.Create(Square(50, 1, 3));

            Assert.Equal(new[] { outer, apart, inner }, new List<CurveLoop> { inner, apart, outer }.OrderBy(l => l, comparer).ToList());
        }

        // Inside an open transaction the tool's steps are sub-transactions of it; otherwise they are transactions of their own.
        [Fact]
        public void TransactionFactory_NestsInAnOpenTransaction()
        {
            var doc = new Document();
            var factory = new RevitTransactionFactory();

            using (var own = factory.StartTransaction(doc, "own"))
            {
                Assert.IsType<RevitFloorHoleCaps.Entities.Transactions.RevitTransaction>(own);
                Assert.True(doc.IsModifiable);
                using (var nested = factory.StartTransaction(doc, "nested"))
                {
                    Assert.IsType<RevitFloorHoleCaps.Entities.Transactions.RevitSubTransaction>(nested);
                    nested.Commit();
                }

                Assert.True(doc.IsModifiable);
                own.Commit();
            }

            Assert.False(doc.IsModifiable);
        }

        // The floors already selected are taken before any pick; a cancelled pick gives none, and the last reference stays.
        [Fact]
        public void DocumentSelector_TakesTheSelectedFloors_AndACancelledPickGivesNone()
        {
            var doc = new Document();
            var floor = FloorOf(doc, Square(0, 0, 10));
            var uidoc = new UIDocument(doc);
            var prototype = new DocumentSelector(new RevitSelectionFiltersFactory(), new LocalizedTextProvider());

            var selector = prototype.Create(uidoc);
            Assert.Empty(selector.SelectFloors());
            Assert.Null(selector.GetSelectedElements());
            Assert.Null(selector.SelectFloor());

            uidoc.Selection.SetElementIds(new List<ElementId> { floor.Id, doc.AddElement(new FamilyInstance()).Id });
            Assert.Equal(floor.Id, Assert.Single(selector.GetSelectedFloors()).Id);
            Assert.Equal(floor, selector.GetSelectedElements());
            Assert.Null(selector.SelectFloor());
            Assert.Equal(floor.Id, selector.GetLastReference().ElementId);
        }

        // A floor in a link is picked through the link: the link lets the pick in, and its floor, not its other elements, is taken.
        [Fact]
        public void LinkFilter_TakesFloorsInsideLinks()
        {
            var linkDoc = new Document();
            var linkedFloor = FloorOf(linkDoc, Square(0, 0, 10));
            var linkedOther = linkDoc.AddElement(new FamilyInstance());
            var doc = new Document();
            var link = doc.AddElement(new RevitLinkInstance(linkDoc, Transform.Identity));
            var filter = new RevitSelectionFiltersFactory().CreateFloorsSelectionFilterIncludeLinks();

            Assert.True(filter.AllowElement(link));
            Assert.True(filter.AllowReference(new Reference(linkedFloor).CreateLinkReference(link), XYZ.Zero));
            Assert.False(filter.AllowReference(new Reference(linkedOther).CreateLinkReference(link), XYZ.Zero));
            Assert.False(filter.AllowElement(doc.AddElement(new FamilyInstance())));
        }
    }
}
