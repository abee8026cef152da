/*
 * Turns one CGAL triangle into DirectContext3D data: three colored vertices, an index triangle
 * whose indices come from the triangle's number, and a density value.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using CGALDotNetGeometry.Shapes;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class TriangleMeshBuilder
{
    private readonly IList<VertexPositionColored> verticesColors;
    private int vertex;
    private readonly IndexTriangle indexTriangle;
    private readonly double density;
    private readonly bool isDouble;
    public TriangleMeshBuilder(Triangle3d triangle3D, int vertex, bool isDouble)
    {
        // The three corners are read by index 0 to 2 and kept as CGAL points; the colored vertices
        // and the density input each convert them to XYZ separately.
        var vertices = Enumerable.Range(0, 3).Select(j => triangle3D[j]).ToList();
        this.vertex = vertex;
        this.isDouble = isDouble;
        // Every vertex gets the same color and transparency, so no vertex differs in color.
        verticesColors = vertices.Select(k => new VertexPositionColored(
            new XYZ(k.X, k.Y, k.Z),
            new ColorWithTransparency(0, 191, 255, 120)
        )).ToList();
        // Indices are three consecutive slots starting at vertex * 3. For example, vertex 2 gives
        // 6, 7 and 8, so triangles numbered 0, 1, 2 and onward get separate index ranges.
        indexTriangle = new IndexTriangle(vertex * 3, vertex * 3 + 1, vertex * 3 + 2);
        // Density is computed only when isDouble is true; otherwise it is 0.0 and get_density is
        // not called.
        density = isDouble ? get_density(vertices.Select(k => new XYZ(k.X, k.Y, k.Z)).ToList()) : 0.0;
    }
}
