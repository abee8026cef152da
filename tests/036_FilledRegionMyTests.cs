using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using CreateFilledRegionFromSurface_2019.Command;
using FilledRegionMy.Common;
using Xunit;
using FilledRegionApplication = CreateFilledRegionFromSurface_2019.Application.ExternalApplication;

namespace EnvLoader.Tests
{
    [Collection("Host idle events and cut/fill")] // the filled-region tools keep their document, dialog answers and alert flags in static fields
    public class FilledRegionMyTests
    {
        // A project with a floor plan, a solid fill pattern and one filled region type to copy.
        internal static (Document doc, View view) Project()
        {
            var doc = new Document();
            var view = doc.AddElement(new ViewPlan { ViewType = ViewType.FloorPlan });
            doc.ActiveView = view;
            var solid = doc.AddElement(new FillPatternElement(new FillPattern("<Solid fill>", FillPatternTarget.Drafting) { IsSolidFill = true }));
            doc.AddElement(new FilledRegionType { Name = "Solid black", ForegroundPatternId = solid.Id });
            return (doc, view);
        }

        // A square terrain 10 x 10 ft of two triangles, its corners at distinct heights.
        internal static TopographySurface Terrain(Document doc)
        {
            var points = new List<XYZ> { new XYZ(0, 0, 1), new XYZ(10, 0, 2), new XYZ(10, 10, 3), new XYZ(0, 10, 4) };
            return TopographySurface.Create(doc, points, new List<PolymeshFacet> { new PolymeshFacet(0, 1, 2), new PolymeshFacet(0, 2, 3) });
        }

        internal static CurveLoop Square(double size)
        {
            var p = new[] { XYZ.Zero, new XYZ(size, 0, 0), new XYZ(size, size, 0), new XYZ(0, size, 0) };
            return CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList());
        }

        internal static Material NewMaterial(Document doc, string name, ElementId patternId) =>
            doc.AddElement(new Material { Name = name, SurfaceForegroundPatternId = patternId, SurfaceBackgroundPatternId = patternId, SurfaceForegroundPatternColor = new Color(1, 2, 3), SurfaceBackgroundPatternColor = new Color(4, 5, 6) });

        // A floor 8 x 8 ft of a one-layer type of the material, named after its type as the host names floors.
        internal static Floor NewFloor(Document doc, string typeName, Material material)
        {
            var type = doc.AddElement(new FloorType { Name = typeName });
            type.SetCompoundStructure(CompoundStructure.CreateSimpleCompoundStructure(new List<CompoundStructureLayer> { new CompoundStructureLayer(0.5, MaterialFunctionAssignment.Structure, material.Id) }));
            Floor floor;
            using (var t = new Transaction(doc))
            {
                t.Start();
                floor = Floor.Create(doc, new List<CurveLoop> { Square(8) }, type.Id, ElementId.InvalidElementId);
                t.Commit();
            }
            floor.Name = typeName;
            floor.AddParameter(new Parameter(new InternalDefinition("Section shape", BuiltInParameter.STRUCTURAL_SECTION_SHAPE), StorageType.Integer)).Set(2);
            return floor;
        }

        private static void Draw(Document doc, View view, Element element) =>
            CreateFilledRegionFromSurface_2019Command.CreateFilledRegion(doc, new List<ElementId> { view.Id }, element.Id);

        [Fact]
        public void Command_DrawsTheTerrainOutlineInTheView_AndLinksRegionAndTerrain()
        {
            var (doc, view) = Project();
            var terrain = Terrain(doc);

            Draw(doc, view, terrain);

            var region = doc.Elements.OfType<FilledRegion>().Single();
            Assert.Equal(view.Id, region.OwnerViewId);
            Assert.Equal(40, region.GetBoundaries().Single().Sum(c => c.Length), 6);
            Assert.Equal(region.Id, IdentityStorage.GetHostedElements(terrain).Single().Id);
            Assert.Equal(terrain.Id, IdentityStorage.GetHostedElements(region).Single().Id);
            Assert.Equal(4, BorderPointsStorage.GetBorderPoints(terrain).Count);
            // The region carries the tool's parameters: modifiable, and its host's id as text.
            Assert.Equal(1, region.get_Parameter(Data.ParamModifiableGUID).AsInteger());
            Assert.Equal(terrain.Id.ToString(), region.get_Parameter(Data.ParamHostElementGUID).AsString());
        }

        [Fact]
        public void Command_DrawsTheOutlineOfAFlatTerrain()
        {
            var (doc, view) = Project();
            // A flat terrain 10 x 10 ft of four squares, two triangles each: all its edges lie at one height.
            var points = Enumerable.Range(0, 9).Select(i => new XYZ(5 * (i % 3), 5 * (i / 3), 0)).ToList();
            var facets = new[] { 0, 1, 3, 4 }.SelectMany(c => new[] { new PolymeshFacet(c, c + 1, c + 4), new PolymeshFacet(c, c + 4, c + 3) }).ToList();
            var terrain = TopographySurface.Create(doc, points, facets);

            Draw(doc, view, terrain);

            Assert.Equal(40, doc.Elements.OfType<FilledRegion>().Single().GetBoundaries().Single().Sum(c => c.Length), 6);
        }

        [Fact]
        public void Application_RegistersItsThirteenUpdaters_AndShutdownRemovesThem()
        {
            var app = new UIControlledApplication();
            var updaterTypes = new[]
            {
                typeof(OrphanedElementsUpdater), typeof(AddedElementUpdater), typeof(ElementDeleteUpdater), typeof(FloorTypeChangeUpdater),
                typeof(TopoGeometryChangeUpdater), typeof(TopoMaterialChangeUpdater), typeof(FloorGeometryUpdater), typeof(OrphanedMaterialUpdater),
                typeof(DuplicateMaterialUpdater), typeof(MaterialChangeUpdater), typeof(MaterialUpdater), typeof(FloorTypeModifyUpdater), typeof(FloorTypeDuplicateUpdater)
            };
            try
            {
                Assert.Equal(Result.Succeeded, new FilledRegionApplication().OnStartup(app));
                Assert.Equal(13, UpdaterRegistry.GetRegisteredUpdaters().Select(u => u.GetType()).Intersect(updaterTypes).Count());

                // The geometry trigger watches tagged floors and toposolids only.
                var geometry = UpdaterRegistry.GetTriggers(new FloorGeometryUpdater(app.ActiveAddInId).GetUpdaterId()).Single();
                Assert.Equal("Geometry", geometry.Change.Kind);
                var doc = new Document();
                var tagged = doc.AddElement(new Floor());
                IdentityStorage.RecordHostedElement(doc.AddElement(new FilledRegion()), tagged);
                Assert.True(geometry.Filter.PassesFilter(tagged));
                Assert.False(geometry.Filter.PassesFilter(doc.AddElement(new Floor())));
            }
            finally
            {
                new FilledRegionApplication().OnShutdown(app);
            }
            Assert.DoesNotContain(UpdaterRegistry.GetRegisteredUpdaters(), u => updaterTypes.Contains(u.GetType()));
        }

        [Fact]
        public void Floor_GetsARegionTypeNamedAfterIt_ThatTheNextRunReuses()
        {
            var (doc, view) = Project();
            var hatch = doc.AddElement(new FillPatternElement(new FillPattern("Hatch", FillPatternTarget.Drafting)));
            var floor = NewFloor(doc, "Slab 200", NewMaterial(doc, "Concrete", hatch.Id));

            Draw(doc, view, floor);
            Draw(doc, view, floor);

            var regions = doc.Elements.OfType<FilledRegion>().ToList();
            Assert.Equal(2, regions.Count);
            var regionType = (FilledRegionType)doc.GetElement(regions[0].GetTypeId());
            Assert.Equal("Slab 200", regionType.Name);
            Assert.Equal(regions[0].GetTypeId(), regions[1].GetTypeId());
            Assert.Equal(hatch.Id, regionType.ForegroundPatternId);
            Assert.Equal(floor.GetTypeId(), SchemaStore.GetStoredElementId(regionType));
            // The outline is the top face's: the 8 x 8 ft square.
            Assert.Equal(32, regions[0].GetBoundaries().Single().Sum(c => c.Length), 6);
        }

        [Fact]
        public void Floor_ReusesATypeOfItsNameWithOtherPatterns_AndRaisesTheAlert()
        {
            var (doc, view) = Project();
            var hatch = doc.AddElement(new FillPatternElement(new FillPattern("Hatch", FillPatternTarget.Drafting)));
            var floor = NewFloor(doc, "Slab 200", NewMaterial(doc, "Concrete", hatch.Id));
            var taken = doc.AddElement(new FilledRegionType { Name = "Slab 200" });
            Data.IsAlertMessageNeeded = false;

            Draw(doc, view, floor);

            Assert.Equal(taken.Id, doc.Elements.OfType<FilledRegion>().Single().GetTypeId());
            Assert.True(Data.IsAlertMessageNeeded);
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

            Draw(doc, view, topo);

            var region = doc.Elements.OfType<FilledRegion>().Single();
            Assert.Equal(24, region.GetBoundaries().Single().Sum(c => c.Length), 6);
            Assert.Equal(type.Id, ToposolidTypeIdSchema.GetStoredTypeId(doc.GetElement(region.GetTypeId())));
        }

        [Fact]
        public void OtherElements_DrawNothing()
        {
            var (doc, view) = Project();

            Draw(doc, view, doc.AddElement(new Wall()));

            Assert.Empty(doc.Elements.OfType<FilledRegion>());
        }

        [Fact]
        public void RemoveInvalidBindings_UnbindsAProjectParameterNamedAsTheTools_AndReportsIt()
        {
            var (doc, view) = Project();
            var terrain = Terrain(doc);
            Draw(doc, view, terrain);
            var region = doc.Elements.OfType<FilledRegion>().Single();
            var twin = new InternalDefinition(Data.ParamModifiableName.ToUpperInvariant(), BuiltInParameter.INVALID);
            var categories = new CategorySet();
            categories.Insert(new Category(BuiltInCategory.OST_DetailComponents));
            using (var t = new Transaction(doc))
            {
                t.Start();
                doc.ParameterBindings.Insert(twin, new InstanceBinding(categories), new ForgeTypeId(string.Empty));
                region.get_Parameter(twin);
                ParametersSetter.AreDoubleParametersWereFound = false;

                ParametersSetter.RemoveInvalidBindings(region);
                t.Commit();
            }

            Assert.True(ParametersSetter.AreDoubleParametersWereFound);
            Assert.DoesNotContain(region.Parameters.Cast<Parameter>(), p => p.Definition == twin);
            Assert.NotNull(region.get_Parameter(Data.ParamModifiableGUID));
        }
    }
}
