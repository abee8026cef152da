using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TestExtractingScetchLines;
using TestExtractingScetchLines.Common.TopoElementNS;
using TestExtractingScetchLines.ExtensibleStorage;
using TestExtractingScetchLines.Updaters;
using Xunit;

namespace EnvLoader.Tests
{
    [Collection("Surface profile storage")] // the storage schemas are registered once per session
    public class TestExtractingScetchLinesTests
    {
        // A 10 x 10 ft toposolid (top at 0) and a section looking north at its south side (y = 0),
        // with the surface profile drawn in style "Profile" by the command's work, inside an open
        // transaction (as an updater runs).
        private static (Document, Toposolid, ViewSection, CurveElement) ProfiledSite()
        {
            var doc = new Document();
            var type = doc.AddElement(new ToposolidType(1.0, false));
            var p = new[] { XYZ.Zero, new XYZ(10, 0, 0), new XYZ(10, 10, 0), new XYZ(0, 10, 0) };
            var loop = CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList());
            var section = doc.AddElement(new ViewSection { ViewDirection = -XYZ.BasisY, UpDirection = XYZ.BasisZ, Origin = new XYZ(0, -5, 0) });
            section.AddParameter(new Parameter(new InternalDefinition("View Template", BuiltInParameter.VIEW_TEMPLATE), StorageType.ElementId));
            doc.AddElement(new GraphicsStyle { Name = "Profile", GraphicsStyleType = GraphicsStyleType.Projection });
            new Transaction(doc).Start();
            var topo = Toposolid.Create(doc, new List<CurveLoop> { loop }, type.Id, ElementId.InvalidElementId);
            var profile = ExtractLines.CreateDetailLineandSaveDataToTheSchema(section, new List<TopoElement> { new TopoElementFactory().Get(topo) },
                new List<string> { "Profile" }, new Options { View = section }, new List<List<CurveElement>> { new List<CurveElement>() }).Single().Single();
            return (doc, topo, section, profile);
        }

        [Fact]
        public void TopoChangeUpdater_RedrawsTheProfileAlongTheTopEdgeSeenInTheSection()
        {
            var (doc, topo, section, profile) = ProfiledSite();
            ((LocationCurve)profile.Location).Curve = Line.CreateBound(XYZ.Zero, XYZ.BasisX);

            new TopoChangeUpdater(new UIControlledApplication()).Execute(new UpdaterData(doc, null, new[] { topo.Id }, null));

            var curve = ((LocationCurve)profile.Location).Curve;
            Assert.IsType<HermiteSpline>(curve);
            Assert.All(curve.Tessellate(), q => { Assert.Equal(0, q.Y, 6); Assert.Equal(0, q.Z, 6); });
            Assert.Equal(10, curve.Length, 6);
            Assert.Equal("Profile", profile.LineStyle.Name);
            Assert.Equal(new[] { profile.Id }, TopoStorage.GetLines(topo, section).Select(l => l.Id));
            Assert.Equal(new[] { section.Id }, doc.Elements.OfType<ViewSection>().Select(v => v.Id));
        }

        [Fact]
        public void SectionUpdater_RedrawsTheProfilesOfTheChangedSection()
        {
            var (doc, _, section, profile) = ProfiledSite();
            ((LocationCurve)profile.Location).Curve = Line.CreateBound(XYZ.Zero, XYZ.BasisX);

            new SectionUpdater(new UIControlledApplication()).Execute(new UpdaterData(doc, null, new[] { section.Id }, null));

            Assert.Equal(10, ((LocationCurve)profile.Location).Curve.Length, 6);
        }

        [Fact]
        public void TopoDeleteUpdater_DeletesTheProfilesOfDeletedToposOnly()
        {
            var (doc, topo, _, profile) = ProfiledSite();

            new TopoDeleteUpdater(new UIControlledApplication()).Execute(new UpdaterData(doc, null, null, new[] { topo.Id }));
            Assert.True(profile.IsValidObject);

            doc.Delete(topo.Id);
            new TopoDeleteUpdater(new UIControlledApplication()).Execute(new UpdaterData(doc, null, null, new[] { topo.Id }));
            Assert.False(profile.IsValidObject);
        }

        // Two toposolids profiled in one run: each profile stays tied to its own surface.
        [Fact]
        public void CreateDetailLines_TiesEachProfileToItsOwnSurface()
        {
            var doc = new Document();
            var type = doc.AddElement(new ToposolidType(1.0, false));
            var section = doc.AddElement(new ViewSection { ViewDirection = -XYZ.BasisY, UpDirection = XYZ.BasisZ, Origin = new XYZ(0, -5, 0) });
            section.AddParameter(new Parameter(new InternalDefinition("View Template", BuiltInParameter.VIEW_TEMPLATE), StorageType.ElementId));
            doc.AddElement(new GraphicsStyle { Name = "Profile", GraphicsStyleType = GraphicsStyleType.Projection });
            new Transaction(doc).Start();
            var topos = new[] { 0.0, 20.0 }.Select(x =>
            {
                var p = new[] { new XYZ(x, 0, 0), new XYZ(x + 10, 0, 0), new XYZ(x + 10, 10, 0), new XYZ(x, 10, 0) };
                var loop = CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList());
                return Toposolid.Create(doc, new List<CurveLoop> { loop }, type.Id, ElementId.InvalidElementId);
            }).ToList();

            var profiles = ExtractLines.CreateDetailLineandSaveDataToTheSchema(section, topos.Select(t => new TopoElementFactory().Get(t)).ToList(),
                new List<string> { "Profile" }, new Options { View = section }, new List<List<CurveElement>> { new List<CurveElement>(), new List<CurveElement>() });

            Assert.Equal(topos[0].Id, LineStorage.GetTopo(profiles[0].Single()).Id);
        }
    }
}
