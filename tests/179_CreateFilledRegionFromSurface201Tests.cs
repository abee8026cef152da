using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CreateFilledRegionFromSurface_2018;
using Xunit;
using static EnvLoader.Tests.FilledRegionMyTests;

namespace EnvLoader.Tests
{
    [Collection("Host idle events and cut/fill")] // the filled-region tools keep static state (GetJoin's loops)
    public class CreateFilledRegionFromSurface201Tests
    {
        private static Result Run(Document doc, string version, params Element[] selected)
        {
            var uidoc = new UIDocument(doc);
            uidoc.Selection.SetElementIds(selected.Select(e => e.Id).ToList());
            var data = new ExternalCommandData(new UIApplication(new Application { VersionNumber = version }) { ActiveUIDocument = uidoc });
            string message = string.Empty;
            return new CreateFilledRegionFromSurface_2018.CreateFilledRegionFromSurface_2018().Execute(data, ref message, new ElementSet());
        }

        [Fact]
        public void Command_OnItsHostVersion_FillsTheSelectedFloorWithATypeNamedAfterItsMaterial()
        {
            var (doc, view) = Project();
            var hatch = doc.AddElement(new FillPatternElement(new FillPattern("Hatch", FillPatternTarget.Drafting)));
            var floor = NewFloor(doc, "Slab 200", NewMaterial(doc, "Concrete", hatch.Id));

            Assert.Equal(Result.Succeeded, Run(doc, "2018", floor));

            var region = doc.Elements.OfType<FilledRegion>().Single();
            var type = (FilledRegionType)doc.GetElement(region.GetTypeId());
            Assert.Equal("Concrete", type.Name);
            Assert.Equal(hatch.Id, type.FillPatternId);
            Assert.Equal(32, region.GetBoundaries().Single().Sum(c => c.Length), 6);
        }

        // A terrain without material gets a fill material of its own; the project's other materials keep their names.
        [Fact]
        public void Command_FillsATerrainWithoutMaterial_AndRenamesNoOtherMaterial()
        {
            var (doc, view) = Project();
            var concrete = NewMaterial(doc, "Concrete", ElementId.InvalidElementId);

            Assert.Equal(Result.Succeeded, Run(doc, "2018", Terrain(doc)));

            Assert.Single(doc.Elements.OfType<FilledRegion>());
            Assert.Equal("Concrete", concrete.Name);
        }

        [Fact]
        public void Command_OnALaterHost_RefusesAndDrawsNothing()
        {
            var (doc, view) = Project();
            var floor = NewFloor(doc, "Slab 200", NewMaterial(doc, "Concrete", ElementId.InvalidElementId));

            Assert.Equal(Result.Succeeded, Run(doc, "2025", floor));

            Assert.Empty(doc.Elements.OfType<FilledRegion>());
        }

        [Fact]
        public void CurveLoopsList_ChainsJoinedCurveElementsIntoOneLoopEach()
        {
            var doc = new Document();
            var ids = Square(4).Concat(Square(2).Select(c => c.CreateTransformed(Transform.CreateTranslation(new XYZ(10, 0, 0)))))
                .Select(c => doc.AddElement(new CurveElement { GeometryCurve = c }).Id).ToList();
            GetJoin.curveLoops.Clear();

            var loops = GetJoin.curveLoopsList(doc, ids);

            Assert.Equal(new[] { 16.0, 8.0 }, loops.Select(l => System.Math.Round(l.GetExactLength(), 6)));
            Assert.All(loops, l => Assert.False(l.IsOpen()));
            GetJoin.curveLoops.Clear();
        }
    }
}
