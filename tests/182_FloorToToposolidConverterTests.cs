using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FloorToToposolidConverter.Entities.RectangleCreatorNS;
using FloorToToposolidConverter.IoC;
using FloorToToposolidConverter.Tools;
using Xunit;

public class FloorToToposolidConverterTests
{
    private static CurveLoop Square(double size, double z)
    {
        var p = new[] { new XYZ(0, 0, z), new XYZ(size, 0, z), new XYZ(size, size, z), new XYZ(0, size, z) };
        return CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(p[i], p[(i + 1) % 4])).ToList());
    }

    private static T Type<T>(Document doc, string name, double width) where T : HostObjAttributes, new()
    {
        var type = doc.AddElement(new T { Name = name });
        type.SetCompoundStructure(CompoundStructure.CreateSingleLayerCompoundStructure(MaterialFunctionAssignment.Structure, width, ElementId.InvalidElementId));
        return type;
    }

    [Fact]
    public void ExternalApplication_StartsAndShutsDown()
    {
        var app = new FloorToToposolidConverter.ExtApp.ExternalApplication();
        var host = new UIControlledApplication();
        Assert.Equal(Result.Succeeded, app.OnStartup(host));
        Assert.Equal(Result.Succeeded, app.OnShutdown(host));
    }

    [Fact]
    public void MainCommand_StopsAtTheLicenceRefusal()
    {
        var doc = new Document();
        Level.Create(doc, 0);
        var uiapp = new UIApplication(new Application()) { ActiveUIDocument = new UIDocument(doc) };
        var message = string.Empty;
        var count = doc.Elements.Count();
        Assert.Throws<Autodesk.Revit.Exceptions.OperationCanceledException>(() =>
            new FloorToToposolidConverter.ExternalCommandsNS.MainExternalCommand().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
        Assert.Equal(count, doc.Elements.Count());
    }

    [Fact]
    public void Conversion_MakesAToposolidOfTheFloorsShape()
    {
        var doc = new Document();
        var level = Level.Create(doc, 0);
        var floorType = Type<FloorType>(doc, "Slab", 1);
        var topoType = Type<ToposolidType>(doc, "Terrain", 2);
        Floor floor;
        using (var t = new Transaction(doc, "setup"))
        {
            t.Start();
            floor = Floor.Create(doc, new List<CurveLoop> { Square(10, 0) }, floorType.Id, level.Id);
            floor.GetSlabShapeEditor().DrawPoint(new XYZ(5, 5, 0.5));
            t.Commit();
        }

        var data = IoCContainer.MainResolve<IElementGrouper>().ExtractSlabData(new List<Element> { floor });
        var context = new ConversionContext(doc, topoType.Id, ElementGroupKind.SpecificType, level.Id, FloorGroupKind.SpecificLevel, true);
        using (var t = new Transaction(doc, "convert"))
        {
            t.Start();
            data[0].UpdateBoundary(FloorMode.Default);
            context.ApplyLevelMode(data[0]);
            context.ApplyTypeMode(data[0]);
            IoCContainer.MainResolve<IElementCleaner>().Convert(doc, data);
            t.Commit();
        }

        var toposolid = new FilteredElementCollector(doc).OfClass(typeof(Toposolid)).Cast<Toposolid>().Single();
        Assert.Equal(topoType.Id, toposolid.GetTypeId());
        Assert.Equal(level.Id, toposolid.LevelId);
        var points = toposolid.GetSlabShapeEditor().SlabShapeVertices.Cast<SlabShapeVertex>().Select(v => v.Position).ToList();
        Assert.Contains(points, p => p.IsAlmostEqualTo(new XYZ(5, 5, 0.5)));
        Assert.Contains(points, p => p.IsAlmostEqualTo(new XYZ(10, 10, 0)));
        // The temporary type the toposolid was made with is gone again.
        Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(ToposolidType)));
    }

    [Fact]
    public void FloorOpenings_AnOpeningWithoutASketchIsNoPlanOpeningAndBreaksNothing()
    {
        var doc = new Document();
        var floor = doc.AddElement(new Floor());
        var flat = Opening.Create(doc, floor, Square(2, 0).ToList(), XYZ.BasisZ);
        var sketchless = doc.AddElement(new Opening { Host = floor });
        var resolver = IoCContainer.MainResolve<IDependencyResolver>();

        Assert.Contains(sketchless.Id, resolver.GetRelatedIds(floor));
        Assert.Equal(new[] { flat }, resolver.GetFloorOpenings(floor));
    }

    [Fact]
    public void TypeDuplicator_ReusesAMatchingTypeAndNamesNewOnesFreely()
    {
        var doc = new Document();
        Type<ToposolidType>(doc, "Slab", 2);
        Type<ToposolidType>(doc, "Slab 0", 3);
        var same = Type<FloorType>(doc, "Same", 2);
        var slab = Type<FloorType>(doc, "Slab", 1);
        var duplicator = IoCContainer.MainResolve<TypeIdResolver>();

        Assert.Equal("Slab", doc.GetElement(duplicator.GetOrCreateToposolidType(same)).Name);
        var created = (ToposolidType)doc.GetElement(duplicator.GetOrCreateToposolidType(slab));
        Assert.Equal("Slab 1", created.Name);
        Assert.Equal(1, created.GetCompoundStructure().GetWidth());
    }

    [Fact]
    public void ContextAsFloor_TakesTheFloorsLevel()
    {
        var doc = new Document();
        var level = Level.Create(doc, 3);
        var floor = doc.AddElement(new Floor { LevelId = level.Id });
        var data = new FloorData(doc, new List<XYZ>(), floor.Id);
        new ConversionContext(doc, ElementId.InvalidElementId, ElementGroupKind.SpecificType, ElementId.InvalidElementId, FloorGroupKind.AsFloor, true).ApplyLevelMode(data);
        Assert.Equal(level.Id, data.GetLevelId());
    }

    [Fact]
    public void FaceDistances_FindTheFaceBelowOrAboveAPointAndNullBeside()
    {
        var face = new PlanarFace(new List<IList<XYZ>> { new List<XYZ> { new XYZ(0, 0, 2), new XYZ(4, 0, 2), new XYZ(4, 4, 2), new XYZ(0, 4, 2) } });
        var distances = IoCContainer.MainResolve<ElevationSampler>().CalculateFaceDistances(new List<XYZ> { new XYZ(1, 1, 0), new XYZ(9, 9, 0) }, new List<Face> { face });
        Assert.Equal(2, distances[0].Value, 6);
        Assert.Null(distances[1]);
    }

    [Fact]
    public void PointInsideBoundaries_TellsInsideFromOutside()
    {
        var tree = new RectangleCreator().GetTree(Square(10, 0).ToList());
        Assert.True(GeomUtils.IsPointInsideBoundaries(new XYZ(3, 4, 0), tree));
        Assert.False(GeomUtils.IsPointInsideBoundaries(new XYZ(13, 4, 0), tree));
    }

    // A chain that cannot grow at its tail grows at its head: a curve starting there is turned, one ending there kept.
    [Fact]
    public void OrderCurves_GrowsChainBackwardHeadToTail()
    {
        var a = Line.CreateBound(new XYZ(1, 0, 0), new XYZ(2, 0, 0));
        var b = Line.CreateBound(new XYZ(1, 0, 0), new XYZ(0, 0, 0));
        var c = Line.CreateBound(new XYZ(-1, 0, 0), new XYZ(0, 0, 0));

        var chain = Assert.Single(GeomUtils.OrderCurves2(new List<Curve> { a, b, c }));

        Assert.Equal(3, chain.Count);
        Assert.True(chain[0].GetEndPoint(1).IsAlmostEqualTo(chain[1].GetEndPoint(0)));
        Assert.True(chain[1].GetEndPoint(1).IsAlmostEqualTo(chain[2].GetEndPoint(0)));
    }
}
