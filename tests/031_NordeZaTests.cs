using System.Collections.Generic;
using Autodesk.Revit.DB;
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
}
