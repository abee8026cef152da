using System;
using System.Collections.Generic;
using System.Linq;
using AI.RevitFloorIsogypsumGenerator;
using AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums;
using AI.RevitFloorIsogypsumGenerator.Entities.Model;
using AI.RevitFloorIsogypsumGenerator.Entities.Updaters;
using AI.RevitFloorIsogypsumGenerator.IoC;
using AI.RevitFloorIsogypsumGenerator.Services.Implementation;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;
using static EnvLoader.Tests.MLTests;

namespace EnvLoader.Tests
{
    public class AITests
    {
        // A floor 10 ft square whose top rises along X from 0 to 5 ft.
        private static Floor SlopedFloor(Document doc)
        {
            var p = new[] { new XYZ(0, 0, -1), new XYZ(10, 0, -1), new XYZ(10, 0, 5), new XYZ(0, 0, 0) };
            var profile = CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList());
            var floor = doc.AddElement(new Floor());
            floor.Geometry.Add(GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { profile }, XYZ.BasisY, 10));
            return floor;
        }

        private static ElementId Style(Document doc, string name) => doc.AddElement(new GraphicsStyle { Name = name }).Id;

        private static RevitFloorIsogypsumsGenerator Generator() =>
            new RevitFloorIsogypsumsGenerator(new RevitIsogypsumCurvesFactory(new IsogypsumElevationsFactory(), new IsogypsumTriangleSectionLoopFactory()),
                new RevitIsogypsumGenerator(), new RevitIsogypsumSource(new RevitIsogypsumSourceSchemaBuilder()));

        private static RevitIsogypsumsCollector Collector() => new RevitIsogypsumsCollector(new RevitModelQueryFactory(new RevitIsogypsumReferencePlaneName()));

        // The contour lines by height, each height's lines as the x they stand at and the y they span.
        private static List<(double z, double x, double length)> Contours(Document doc) =>
            Collector().FindIsogypsums(doc).Select(id => ((ModelCurve)doc.GetElement(id)).GeometryCurve).GroupBy(c => Math.Round(c.GetEndPoint(0).Z, 6))
                .Select(g => (g.Key, Math.Round(g.First().GetEndPoint(0).X, 6), Math.Round(g.Sum(c => c.Length), 6))).OrderBy(c => c.Item1).ToList();

        [Fact]
        public void RevitApplication_RefusesWithoutALicence_BehindItTheFacadeWatchesFloorsAndRoofs()
        {
            var application = new UIControlledApplication(new ControlledApplication());
            var before = UpdaterRegistry.GetRegisteredUpdaters().ToList();

            Assert.Throws<UnauthorizedAccessException>(() => new RevitApplication().OnStartup(application));
            Assert.Equal(before, UpdaterRegistry.GetRegisteredUpdaters());

            IoCContainer.ApplicationFacade.Start(application);
            var updater = UpdaterRegistry.GetRegisteredUpdaters().Except(before).Single();
            try
            {
                Assert.IsType<FloorsUpdater>(updater);
                var filter = UpdaterRegistry.GetTriggers(updater.GetUpdaterId()).Single().Filter;
                Assert.Equal(new[] { true, true, false }, new Element[] { new Floor(), new FootPrintRoof(), new ModelCurve() }.Select(filter.PassesFilter));
            }
            finally
            {
                UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
            }
        }

        [Fact]
        public void Generator_CutsASlopedFloorAtEachStepFromTheBaseLevel_AndTagsTheLinesWithTheFloor()
        {
            var (doc, _) = Plan();
            var floor = SlopedFloor(doc);
            var level = Level.Create(doc, 1);
            var style = Style(doc, "Contours");

            InTransaction(doc, () => Generator().CreateIsogypsums(floor, 2, style, level.Id.ToString()));

            Assert.Equal(new[] { (1.0, 2.0, 10.0), (3.0, 6.0, 10.0), (5.0, 10.0, 10.0) }, Contours(doc));
            var parents = Collector().FindIsogypsumsParentFloors(doc);
            Assert.Equal(new[] { floor.Id }, parents);
            Assert.Equal((2.0, style, level.Id.ToString()), (parents[floor.Id], parents.GetLineStyle(floor.Id), parents.GetElevationBase(floor.Id)));
        }

        [Fact]
        public void FloorsUpdater_AChangedFloorGetsItsContoursAnew_ThoseOfADeletedFloorGo()
        {
            var (doc, _) = Plan();
            var floor = SlopedFloor(doc);
            var other = SlopedFloor(doc);
            InTransaction(doc, () =>
            {
                Generator().CreateIsogypsums(floor, 2, Style(doc, "Contours"), "");
                Generator().CreateIsogypsums(other, 5, Style(doc, "Other contours"), "");
            });
            var updater = new FloorsUpdater(new UIControlledApplication(new ControlledApplication()), new RevitModelQueryFactory(new RevitIsogypsumReferencePlaneName()),
                Collector(), Generator(), new RevitFloorIsogypsumsAutomaticalUpdateDialog(), new RevitFloorOrphanedIsogypsumsAutomaticalDeleteDialog());

            ElementTransformUtils.MoveElement(doc, floor.Id, new XYZ(0, 0, 1));
            InTransaction(doc, () => updater.Execute(new UpdaterData(doc, null, new[] { floor.Id }, null)));

            Assert.Equal(new[] { (0.0, 0.0, 10.0), (2.0, 2.0, 10.0), (4.0, 6.0, 10.0), (5.0, 10.0, 10.0), (6.0, 10.0, 10.0) }, Contours(doc));

            doc.Delete(floor.Id);
            InTransaction(doc, () => updater.Execute(new UpdaterData(doc, null, null, new[] { floor.Id })));

            Assert.Equal(new[] { (0.0, 0.0, 10.0), (5.0, 10.0, 10.0) }, Contours(doc));
            Assert.Equal(new[] { other.Id }, Collector().FindIsogypsumsParentFloors(doc));
        }
    }
}
