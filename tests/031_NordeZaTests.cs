using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using NordeZa.TopographyTools;
using NordeZa.GeometryTools;
using Xunit;

public class NordeZaTests
{
    [Fact]
    public void MeshToSolids_DropsATriangleWhoseCornersMeet()
    {
        // Two corners 1e-6 apart are one point: that triangle has no area and gives no solid.
        var mesh = new Mesh(new List<XYZ> { new XYZ(0, 0, 0), new XYZ(1, 0, 0), new XYZ(0, 1, 0), new XYZ(0.000001, 0, 0) },
            new List<int[]> { new[] { 0, 1, 2 }, new[] { 0, 3, 2 } });
        Assert.Single(MeshTools.MeshToSolidCreator.Create(mesh, false));
    }

    [Fact]
    public void TopoFromFaces_MergesACornerCloserThanTheSpacing()
    {
        // The second square's corner at (1.001, 0) is within 1 cm of the first's (1, 0): it is that point, and both its triangles stay.
        var faces = new List<Face>
        {
            new PlanarFace(new List<IList<XYZ>> { new List<XYZ> { new XYZ(0, 0, 0), new XYZ(1, 0, 0), new XYZ(1, 1, 0), new XYZ(0, 1, 0) } }),
            new PlanarFace(new List<IList<XYZ>> { new List<XYZ> { new XYZ(1.001, 0, 0), new XYZ(2, 0, 0), new XYZ(2, 1, 0), new XYZ(1, 1, 0) } }),
        };
        var surface = TopoCreationTools.TopoFromFaces.Create(new Document(), faces, 1.0);
        Assert.Equal(4, surface.Geometry.OfType<Mesh>().Single().NumTriangles);
    }

    [Fact]
    public void BordersAnalyser_GrowsAChainBackFromItsFirstLine()
    {
        // The second triangle's corner (0.0015, 0.0015) leaves a gap in the border at (0, 0); the edge (1,0)-(1,1) comes first.
        var mesh = new Mesh(new List<XYZ> { new XYZ(1, 0, 0), new XYZ(1, 1, 0), new XYZ(0, 0, 0), new XYZ(0.0015, 0.0015, 0), new XYZ(0, 1, 0) },
            new List<int[]> { new[] { 0, 1, 2 }, new[] { 3, 1, 4 } });
        Assert.Equal(4, Assert.Single(new TopographyBordersAnalyser().BuildBorderLoops(mesh)).Count);
    }
}
