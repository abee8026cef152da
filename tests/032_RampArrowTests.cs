using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RampArrow;
using RampArrow.Common.SchemaChangerNS;
using Xunit;

namespace EnvLoader.Tests
{
    // A straight stand-in ramp: 20 ft along X, 4 ft wide, its top rising from 0 to 2 ft, with riser sketch lines across it.
    internal static class StandInRamp
    {
        public static Element Add(Document doc, params double[] riserXs)
        {
            var p = new[] { new XYZ(0, 0, -0.5), new XYZ(20, 0, -0.5), new XYZ(20, 0, 2), new XYZ(0, 0, 0) };
            var profile = CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList());
            var ramp = doc.AddElement(new Element { Category = new Category(BuiltInCategory.OST_Ramps) });
            ramp.Geometry.Add(GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { profile }, XYZ.BasisY, 4));
            foreach (double x in riserXs)
                doc.AddElement(new ModelCurve { GeometryCurve = Line.CreateBound(new XYZ(x, 0, 0), new XYZ(x, 4, 0)), Category = new Category((BuiltInCategory)(int)Data.RiserBuiltInCategoryId.Value), DependsOnId = ramp.Id });
            return ramp;
        }

        // A ramp that has an arrow: its settings stored, its arrow built.
        public static Element WithArrow(Document doc, ArrowInfo info, params double[] riserXs)
        {
            RampLoader.Initialize();
            var ramp = Add(doc, riserXs);
            RampExtensibleStorage.SetEntity(ramp, info);
            new RampArrowCommand().ModifyFromRamp(ramp);
            return ramp;
        }

        public static List<DirectShape> Arrows(Document doc, Element ramp) =>
            doc.Elements.OfType<DirectShape>().Where(s => s.Name == Data.DirectShapeNamePrefix + ramp.UniqueId).ToList();

        public static List<Line> Lines(DirectShape shape) => shape.get_Geometry(new Options()).OfType<Line>().ToList();
    }

    [Collection("Ramp arrow storage")] // the ramp arrow's schemas are registered once per session
    public class RampArrowTests
    {
        private static void AssertPoint(XYZ expected, XYZ actual) => Assert.True(expected.DistanceTo(actual) < 1e-9, $"{expected} != {actual}");

        [Fact]
        public void ModifyAll_GivesEveryRampArrowTheDefaultSettings()
        {
            var doc = new Document();
            var style = doc.AddElement(new GraphicsStyle { Name = "Arrow" });
            var setup = new Transaction(doc);
            setup.Start();
            var withArrow = StandInRamp.WithArrow(doc, new ArrowInfo("Other", 3, 1.0, false, true, false), 0, 20);
            var withoutArrow = StandInRamp.Add(doc, 0, 20);
            setup.Commit();
            var data = new ExternalCommandData(new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) });
            string message = string.Empty;

            Assert.Equal(Result.Succeeded, new ModifyAllClass().Execute(data, ref message, new ElementSet()));

            // The default arrow: 1 ft head at 0.5 rad, short of the risers by the head.
            var lines = StandInRamp.Lines(StandInRamp.Arrows(doc, withArrow).Single());
            XYZ direction = new XYZ(20, 0, 2).Normalize();
            AssertPoint(new XYZ(0, 2, 0) + direction, lines[0].GetEndPoint(0));
            AssertPoint(new XYZ(20, 2, 2) - direction, lines[0].GetEndPoint(1));
            Assert.All(lines.Skip(1), l => Assert.Equal(1, l.Length, 9));
            Assert.Equal(0.5, lines[1].Direction.AngleTo(lines[2].Direction), 9);
            Assert.All(lines, l => Assert.Equal(style.Id, l.GraphicsStyleId));
            AssertPoint(lines[0].GetEndPoint(1), DirectShapeExtensibleStorage.GetPosition(StandInRamp.Arrows(doc, withArrow).Single()));
            Assert.Empty(StandInRamp.Arrows(doc, withoutArrow));
        }

        [Fact]
        public void Arrow_ExtendedRunsFromRiserToRiser_LandingsAndCommonShape()
        {
            var doc = new Document();
            new Transaction(doc).Start();
            // Two runs (risers 0-8 and 12-20) around a landing.
            var oneArrow = StandInRamp.WithArrow(doc, new ArrowInfo("Arrow", 1, 0.5, false, true, false), 0, 8, 12, 20);
            var perRun = StandInRamp.WithArrow(doc, new ArrowInfo("Arrow", 1, 0.5, true, true, false), 0, 8, 12, 20);
            var common = StandInRamp.WithArrow(doc, new ArrowInfo("Arrow", 1, 0.5, true, true, true), 0, 8, 12, 20);

            var shaft = StandInRamp.Lines(StandInRamp.Arrows(doc, oneArrow).Single())[0];
            AssertPoint(new XYZ(0, 2, 0), shaft.GetEndPoint(0));
            AssertPoint(new XYZ(20, 2, 2), shaft.GetEndPoint(1));
            var runs = StandInRamp.Arrows(doc, perRun);
            Assert.Equal(2, runs.Count);
            AssertPoint(new XYZ(8, 2, 0.8), StandInRamp.Lines(runs[0])[0].GetEndPoint(1));
            AssertPoint(new XYZ(12, 2, 1.2), StandInRamp.Lines(runs[1])[0].GetEndPoint(0));
            Assert.Equal(6, StandInRamp.Lines(StandInRamp.Arrows(doc, common).Single()).Count);
        }

        [Fact]
        public void Arrow_NoneWithoutTwoRisersOrOffTheRamp()
        {
            var doc = new Document();
            new Transaction(doc).Start();
            var oneRiser = StandInRamp.WithArrow(doc, new ArrowInfo("Arrow", 1, 0.5, false, false, false), 0);
            var offRamp = StandInRamp.WithArrow(doc, new ArrowInfo("Arrow", 1, 0.5, false, false, false), 0, 30);

            Assert.Empty(StandInRamp.Arrows(doc, oneRiser));
            Assert.Empty(StandInRamp.Arrows(doc, offRamp));
        }

        private static (Document, Element, DirectShape) MovedArrow(bool common, XYZ move)
        {
            var doc = new Document();
            new Transaction(doc).Start();
            var ramp = StandInRamp.WithArrow(doc, new ArrowInfo("Arrow", 1, 0.5, true, true, common), 0, 8, 12, 20);
            var shape = StandInRamp.Arrows(doc, ramp).Last();
            ElementTransformUtils.MoveElement(doc, shape.Id, move);
            new DirectShapeUpdater(new UIControlledApplication(new ControlledApplication()))
                .Execute(new UpdaterData(doc, null, new List<ElementId> { shape.Id }, null));
            return (doc, ramp, shape);
        }

        [Fact]
        public void ShapeUpdater_APlainArrowIsMovedBack()
        {
            var (doc, ramp, shape) = MovedArrow(false, new XYZ(0, 1, 0));

            AssertPoint(new XYZ(20, 2, 2), StandInRamp.Lines(shape)[0].GetEndPoint(1));
        }

        [Fact]
        public void ShapeUpdater_ACombinedArrowIsLaidOnTheRampAgain_OrMovedBackFromOffIt()
        {
            var (doc, ramp, _) = MovedArrow(true, new XYZ(0, 1, 0));
            var rebuilt = StandInRamp.Arrows(doc, ramp).Single();
            AssertPoint(new XYZ(20, 2, 2), StandInRamp.Lines(rebuilt)[3].GetEndPoint(1));

            var (_, _, outside) = MovedArrow(true, new XYZ(0, 10, 0));
            AssertPoint(new XYZ(20, 2, 2), StandInRamp.Lines(outside)[3].GetEndPoint(1));
        }

        [Fact]
        public void ShapeUpdater_LeavesAShapeThatIsNoArrowAlone()
        {
            var doc = new Document();
            new Transaction(doc).Start();
            StandInRamp.WithArrow(doc, new ArrowInfo("Arrow", 1, 0.5, false, false, false), 0, 20);
            var marker = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
            marker.SetName("Site marker");
            marker.SetShape(new List<GeometryObject> { Line.CreateBound(XYZ.Zero, new XYZ(1, 0, 0)) });

            new DirectShapeUpdater(new UIControlledApplication(new ControlledApplication()))
                .Execute(new UpdaterData(doc, null, new List<ElementId> { marker.Id }, null));

            AssertPoint(new XYZ(1, 0, 0), StandInRamp.Lines(marker)[0].GetEndPoint(1));
        }

        [Fact]
        public void ShapeUpdater_ARampWhoseArrowIsGoneLosesItsSettings()
        {
            var doc = new Document();
            new Transaction(doc).Start();
            var ramp = StandInRamp.WithArrow(doc, new ArrowInfo("Arrow", 1, 0.5, false, false, false), 0, 20);
            var kept = StandInRamp.WithArrow(doc, new ArrowInfo("Arrow", 1, 0.5, false, false, false), 0, 20);
            var shape = StandInRamp.Arrows(doc, ramp).Single();
            doc.Delete(shape.Id);

            new DirectShapeUpdater(new UIControlledApplication(new ControlledApplication()))
                .Execute(new UpdaterData(doc, null, null, new List<ElementId> { shape.Id }));

            Assert.False(ramp.GetEntity(RampExtensibleStorage.GetSchema()).IsValid());
            Assert.True(kept.GetEntity(RampExtensibleStorage.GetSchema()).IsValid());
        }

        [Fact]
        public void SchemaChanger_NamesOldArrowsAfterTheirRampsUniqueId()
        {
            var doc = new Document();
            new Transaction(doc).Start();
            var ramp = StandInRamp.Add(doc, 0, 20);
            var old = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
            old.SetName(Data.DirectShapeNamePrefix + ramp.Id.Value);
            var orphan = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
            orphan.SetName(Data.DirectShapeNamePrefix + "99999");
            var changer = new SchemaChanger();
            Assert.True(changer.DoObsoleteStoragesExist(doc));

            changer.SubstituteObsoleteStoragesWithNewOnes(doc);

            Assert.Equal(Data.DirectShapeNamePrefix + ramp.UniqueId, old.Name);
            Assert.Equal(Data.DirectShapeNamePrefix, orphan.Name);
            Assert.False(changer.DoObsoleteStoragesExist(doc));
        }
    }
}
