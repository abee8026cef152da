using System;
using System.Collections.Generic;
using System.Linq;
using ArrangeWalls.BL;
using ArrangeWalls.Commands;
using ArrangeWalls.Common.CurvesUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;
using Point = System.Windows.Point;

namespace EnvLoader.Tests
{
    public class ArrangeWallsTests
    {
        private static Wall Wall(Document doc, XYZ start, XYZ end) =>
            doc.AddElement(new Wall(Line.CreateBound(start, end), doc.AddElement(new WallType { Width = 0.5 }), null, 3));

        [Fact]
        public void Command_StopsAtTheLicenceRefusal()
        {
            var doc = new Document();
            doc.ActiveView = doc.AddElement(new View3D());
            var uiapp = new UIApplication(doc.Application) { ActiveUIDocument = new UIDocument(doc) };
            var command = new ArrangeWallsCommand();
            string message = string.Empty;

            Assert.True(command.IsCommandAvailable(uiapp, null));
            Assert.Throws<UnauthorizedAccessException>(() => ((IExternalCommand)command).Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
        }

        // Walls on one line that meet end to end make one sequence; a wall off on its own makes another.
        [Fact]
        public void Grouper_ChainsWallsThatMeetEndToEnd_AndKeepsAWallApartAlone()
        {
            var doc = new Document();
            var a = Wall(doc, XYZ.Zero, new XYZ(10, 0, 0));
            var b = Wall(doc, new XYZ(20, 0, 0), new XYZ(10, 0, 0));
            var apart = Wall(doc, new XYZ(0, 30, 0), new XYZ(10, 30, 0));

            var sequences = WallGrouper.BuildSequences(new[] { a, apart, b });

            Assert.Equal(2, sequences.Count);
            Assert.Equal(new[] { a.Id, b.Id }.OrderBy(id => id.Value), sequences.Single(s => s.Sequence.Count == 2).Sequence.Select(w => w.Id).OrderBy(id => id.Value));
            Assert.Equal(new[] { apart.Id }, sequences.Single(s => s.Sequence.Count == 1).Sequence.Select(w => w.Id));
            Assert.All(sequences, s => Assert.True(s.IsValidObject));
        }

        // Walls that chain w-y-x-z, met in the order x, y, z, w: after y and z join x, w still finds y's free end.
        [Fact]
        public void Grouper_JoinsAWallMeetingTheFreeEndOfAnEarlierMerge()
        {
            var doc = new Document();
            var x = Wall(doc, XYZ.Zero, new XYZ(10, 0, 0));
            var y = Wall(doc, new XYZ(10, 0, 0), new XYZ(10, 10, 0));
            var z = Wall(doc, new XYZ(0, -10, 0), XYZ.Zero);
            var w = Wall(doc, new XYZ(10, 10, 0), new XYZ(20, 20, 0));

            var sequences = WallGrouper.BuildSequences(new[] { x, y, z, w });

            Assert.Equal(4, sequences.Single().Sequence.Count);
        }

        // The step profiles' segments meet only where both hold the point; a shared end point counts only when extending.
        [Fact]
        public void Segments_MeetInsideBoth_SharedEndsOnlyWhenExtended()
        {
            var across = new CurveData(new Point(0, 0), new Point(4, 4));
            Assert.True(across.TryIntersect(new CurveData(new Point(0, 4), new Point(4, 0)), out Point meet));
            Assert.Equal(new Point(2, 2), meet);
            Assert.False(across.TryIntersect(new CurveData(new Point(5, 0), new Point(5, 9)), out _));
            Assert.False(across.Contains(new Point(0, 0), inclusive: false));

            Assert.False(CurveGeometry.TryIntersectPoints(new Point(0, 0), new Point(2, 0), new Point(2, 0), new Point(2, 5), out _, false));
            Assert.True(CurveGeometry.TryIntersectPoints(new Point(0, 0), new Point(2, 0), new Point(2, 0), new Point(2, 5), out Point end, true));
            Assert.Equal(new Point(2, 0), end);
        }

        // Starting from the first curve (an end of the chain, turned when its end meets nothing), the others come
        // back in order and turned to run on from it.
        [Fact]
        public void ChainCurves_OrdersAndTurnsTheCurvesEndToEnd()
        {
            var curves = new List<Curve>
            {
                Line.CreateBound(new XYZ(10, 0, 0), new XYZ(0, 0, 0)),
                Line.CreateBound(new XYZ(5, 5, 0), new XYZ(10, 5, 0)),
                Line.CreateBound(new XYZ(10, 5, 0), new XYZ(10, 0, 0)),
            };

            var chain = CurveGeometry.ChainCurves(curves);

            Assert.True(chain[0].GetEndPoint(0).IsAlmostEqualTo(XYZ.Zero));
            for (int i = 0; i + 1 < chain.Count; i++)
                Assert.True(chain[i].GetEndPoint(1).IsAlmostEqualTo(chain[i + 1].GetEndPoint(0)));
        }

        // With nothing saved, the settings start from their defaults: a main part of 1 (never 0) and no categories.
        [Fact]
        public void Settings_WithNothingSaved_StartFromTheDefaults()
        {
            var doc = new Document();

            ArrangeData data = ArrangeDataLoader.LoadArrangeData(doc);

            Assert.Equal(1, data.MainPart);
            Assert.Equal(0, data.StepOffset);
            Assert.False(data.IsManualSelection);
        }
    }
}
