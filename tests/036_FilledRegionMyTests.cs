using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using CreateFilledRegionFromSurface_2019.Command;
using Xunit;

namespace EnvLoader.Tests
{
    public class FilledRegionMyTests
    {
        // A project with a floor plan, a solid fill pattern and one filled region type to copy.
        private static (Document doc, View view) Project()
        {
            var doc = new Document();
            var view = doc.AddElement(new ViewPlan { ViewType = ViewType.FloorPlan });
            doc.ActiveView = view;
            var solid = doc.AddElement(new FillPatternElement(new FillPattern("<Solid fill>", FillPatternTarget.Drafting) { IsSolidFill = true }));
            doc.AddElement(new FilledRegionType { Name = "Solid black", ForegroundPatternId = solid.Id });
            return (doc, view);
        }

        // A square terrain 10 x 10 ft of two triangles, its corners at distinct heights.
        private static TopographySurface Terrain(Document doc)
        {
            var points = new List<XYZ> { new XYZ(0, 0, 1), new XYZ(10, 0, 2), new XYZ(10, 10, 3), new XYZ(0, 10, 4) };
            return TopographySurface.Create(doc, points, new List<PolymeshFacet> { new PolymeshFacet(0, 1, 2), new PolymeshFacet(0, 2, 3) });
        }

        [Fact]
        public void Command_DrawsTheTerrainOutlineAsAFilledRegionInTheView()
        {
            var (doc, view) = Project();
            var terrain = Terrain(doc);

            CreateFilledRegionFromSurface_2019Command.CreateFilledRegion(doc, new List<ElementId> { view.Id }, terrain.Id);

            var region = doc.Elements.OfType<FilledRegion>().Single();
            Assert.Equal(view.Id, region.OwnerViewId);
            Assert.Equal(40, region.GetBoundaries().Single().Sum(c => c.Length), 6);
        }

        private static CurveLoop Square(double size)
        {
            var p = new[] { XYZ.Zero, new XYZ(size, 0, 0), new XYZ(size, size, 0), new XYZ(0, size, 0) };
            return CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList());
        }

        private static Material NewMaterial(Document doc, string name, ElementId patternId) =>
            doc.AddElement(new Material { Name = name, SurfaceForegroundPatternId = patternId, SurfaceBackgroundPatternId = patternId, SurfaceForegroundPatternColor = new Color(1, 2, 3), SurfaceBackgroundPatternColor = new Color(4, 5, 6) });

        [Fact]
        public void Floor_GetsARegionTypeOfItsOwnThatTheNextRunReuses()
        {
            var (doc, view) = Project();
            var hatch = doc.AddElement(new FillPatternElement(new FillPattern("Hatch", FillPatternTarget.Drafting)));
            var concrete = NewMaterial(doc, "Concrete", hatch.Id);
            var type = doc.AddElement(new FloorType { Name = "Slab 200" });
            type.SetCompoundStructure(CompoundStructure.CreateSimpleCompoundStructure(new List<CompoundStructureLayer> { new CompoundStructureLayer(0.5, MaterialFunctionAssignment.Structure, concrete.Id) }));
            Floor floor;
            using (var t = new Transaction(doc))
            {
                t.Start();
                floor = Floor.Create(doc, new List<CurveLoop> { Square(8) }, type.Id, ElementId.InvalidElementId);
                t.Commit();
            }
            floor.Name = type.Name;
            floor.AddParameter(new Parameter(new InternalDefinition("Section shape", BuiltInParameter.STRUCTURAL_SECTION_SHAPE), StorageType.Integer)).Set(2);

            CreateFilledRegionFromSurface_2019Command.CreateFilledRegion(doc, new List<ElementId> { view.Id }, floor.Id);
            CreateFilledRegionFromSurface_2019Command.CreateFilledRegion(doc, new List<ElementId> { view.Id }, floor.Id);

            var regions = doc.Elements.OfType<FilledRegion>().ToList();
            Assert.Equal(2, regions.Count);
            var regionType = (FilledRegionType)doc.GetElement(regions[0].GetTypeId());
            Assert.Equal("Slab 200", regionType.Name);
            Assert.Equal(regions[0].GetTypeId(), regions[1].GetTypeId());
            Assert.Equal(hatch.Id, regionType.ForegroundPatternId);
            Assert.Equal(32, regions[0].GetBoundaries().Single().Sum(c => c.Length), 6);
        }

        [Fact]
        public void Toposolid_IsDrawnFromTheOutlineOfItsTopFace()
        {
            var (doc, view) = Project();
            var earth = NewMaterial(doc, "Earth", ElementId.InvalidElementId);
            var type = doc.AddElement(new ToposolidType(1.0, false) { Name = "Site" });
            type.SetCompoundStructure(CompoundStructure.CreateSimpleCompoundStructure(new List<CompoundStructureLayer> { new CompoundStructureLayer(1.0, MaterialFunctionAssignment.Structure, earth.Id) }));
            var level = doc.AddElement(new Level { Elevation = 5 });
            Toposolid topo;
            using (var t = new Transaction(doc))
            {
                t.Start();
                topo = Toposolid.Create(doc, new List<CurveLoop> { Square(6) }, type.Id, level.Id);
                t.Commit();
            }
            topo.Name = "Site";
            topo.AddParameter(new Parameter(new InternalDefinition("Section shape", BuiltInParameter.STRUCTURAL_SECTION_SHAPE), StorageType.Integer)).Set(1);

            CreateFilledRegionFromSurface_2019Command.CreateFilledRegion(doc, new List<ElementId> { view.Id }, topo.Id);

            var region = doc.Elements.OfType<FilledRegion>().Single();
            Assert.Equal(24, region.GetBoundaries().Single().Sum(c => c.Length), 6);
            Assert.Equal(type.Id, ToposolidTypeIdSchema.GetStoredTypeId(doc.GetElement(region.GetTypeId())));
        }
    }
}
