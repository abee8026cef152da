using System.Collections.Generic;
using Autodesk.Revit.DB;
using CutFillCalculation.Calculation;
using CutFillCalculation.Entities;
using Xunit;

namespace EnvLoader.Tests
{
    public class CutFillCalculationTests
    {
        private static CurveLoop Square(double x0, double y0, double size)
        {
            var p = new[] { new XYZ(x0, y0, 0), new XYZ(x0 + size, y0, 0), new XYZ(x0 + size, y0 + size, 0), new XYZ(x0, y0 + size, 0) };
            var loop = new CurveLoop();
            for (int i = 0; i < 4; i++)
                loop.Append(Line.CreateBound(p[i], p[(i + 1) % 4]));
            return loop;
        }

        // An existing ground 100 x 100 ft with its top at 10 ft, and a new toposolid over part of
        // it with its top at newTop; the existing one names the new one as its comparison.
        private static (Document, Toposolid existing, Toposolid newTopo) Site(double newTop, double newX = 20, bool linked = true)
        {
            var doc = new Document();
            var type = doc.AddElement(new ToposolidType(1.0, false) { Name = "Site" });
            var ground = doc.AddElement(new Level { Elevation = 10 });
            var design = doc.AddElement(new Level { Elevation = newTop });
            new Transaction(doc).Start();
            var existing = Toposolid.Create(doc, new List<CurveLoop> { Square(0, 0, 100) }, type.Id, ground.Id);
            var newTopo = Toposolid.Create(doc, new List<CurveLoop> { Square(newX, 20, 20) }, type.Id, design.Id);
            if (linked)
                existing.get_Parameter(BuiltInParameter.HOST_COMPARISON_AREAS_ID).Set(newTopo.Id);
            return (doc, existing, newTopo);
        }

        [Fact]
        public void Calculation_LoweringTheGroundGivesTheExcavatedVolumeAsCut()
        {
            var (doc, existing, newTopo) = Site(newTop: 7);
            var typeId = existing.GetTypeId();

            var calculation = new CutFillProcessing(newTopo);

            Assert.True(calculation.ResultCalculation, calculation.ErrorDescription);
            Assert.Same(existing, calculation.ExistingTopoElement);
            // 20 x 20 ft dug from 10 down to 7 ft.
            Assert.Equal(1200, calculation.CutValue, 6);
            Assert.Equal(0, calculation.FillValue, 6);
            Assert.Equal(-1200, calculation.NetCuttFill, 6);
            // The variable type and the type changes are rolled back.
            Assert.Equal(typeId, existing.GetTypeId());
            Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(ToposolidType)));
        }

        [Fact]
        public void Calculation_RaisingTheGroundGivesTheAddedVolumeAsFill()
        {
            var (_, _, newTopo) = Site(newTop: 15);

            var calculation = new CutFillProcessing(newTopo);

            Assert.True(calculation.ResultCalculation, calculation.ErrorDescription);
            Assert.Equal(0, calculation.CutValue, 6);
            // 20 x 20 ft raised from 10 to 15 ft.
            Assert.Equal(2000, calculation.FillValue, 6);
        }

        [Fact]
        public void Search_FailsWithoutAnExistingToposolidUnderTheWholeNewOne()
        {
            // Named but not under it: the new one reaches past the existing ground's edge.
            var (_, _, outside) = Site(newTop: 7, newX: 90);
            Assert.Null(CutFillProcessing.FindExistingTopoElement(outside, out string notUnder));
            Assert.Equal(ErrorDescriptionHolder.IntersectedTopoElementsNotFoundException, notUnder);

            var (_, _, unlinked) = Site(newTop: 7, linked: false);
            var calculation = new CutFillProcessing(unlinked);
            Assert.False(calculation.ResultCalculation);
            Assert.Equal(ErrorDescriptionHolder.IntersectedTopoElementsNotFoundException, calculation.ErrorDescription);
        }

        [Fact]
        public void Search_FindsTheNewToposolidsOfAnExistingOne()
        {
            var (_, existing, newTopo) = Site(newTop: 7);

            Assert.Equal(new[] { newTopo.Id }, CutFillProcessing.FindNewTopoElements(existing).ConvertAll(e => e.Id));
        }
    }
}
