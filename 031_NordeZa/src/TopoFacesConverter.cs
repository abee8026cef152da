/*
 * Converts a topography surface into faces. It takes the first mesh in the transformed geometry,
 * builds each triangle into its own tessellated solid and collects that solid's faces.
 */
using System.Collections.Generic;
using System.Linq;
using NordeZa.TopographyTools.TopoAnalyseToolsNS.TopoToFacesConverterNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using TopoSurface = Autodesk.Revit.DB.Architecture.TopographySurface;

internal sealed class TopoFacesConverter : ITopoToFacesConverter
{
    public IList<Face> Convert(TopographySurface x, Options y, Transform z)
    {
        var mesh = Get(x, y, z);
        return Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle).SelectMany(Get)
            .ToList();
    }

    private IEnumerable<Face> Get(MeshTriangle l)
    {
        try
        {
            var vertices = Enumerable.Range(0, 3).Select(l.get_Vertex).ToList();
            var tessFaces = new List<TessellatedFace>
            {
                new TessellatedFace(vertices, ElementId.InvalidElementId)
            };
            var solid = TessellatedGeometryBuilder.BuildTessellatedGeometry(tessFaces) as Solid;
            // A triangle whose build is not a Solid, or whose build throws, adds no faces, so bad
            // triangles are skipped and conversion carries on.
            return (IEnumerable<Face>)solid?.Faces.Cast<Face>() ?? Enumerable.Empty<Face>();
        }
        catch
        {
            return Enumerable.Empty<Face>();
        }
    }

    private Mesh Get(TopoSurface x, Options y, Transform z)
    {
        // The two Get overloads differ only by parameter type: this one finds the mesh, and the
        // other handles one triangle.
        return x.get_Geometry(y).GetTransformed(z).FirstOrDefault(a => a is Mesh) as Mesh;
    }
}
