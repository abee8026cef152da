/*
 * Turns a topography surface's mesh into SurfaceTriangle objects, one for each mesh triangle, with
 * its three vertices converted by ToEnvPoint.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class TopographyTriangleExtractor : ITopographyConverter
{
    public IList<ITriangle> ConvertTopography(TopographySurface topography)
    {
        var mesh = GetTopographyMesh(topography);
        return Enumerable.Range(0, mesh.NumTriangles).Select(mesh.get_Triangle).Select(triangle => new SurfaceTriangle(Enumerable.Range(0, 3).Select(i => triangle.get_Vertex(i).ToEnvPoint()).ToList())).Cast<ITriangle>()
            .ToList();
    }

    private Mesh GetTopographyMesh(TopographySurface topography)
    {
        // Uses default geometry Options and takes the first Mesh found. If there is none, this
        // returns null and ConvertTopography fails at mesh.NumTriangles.
        return topography.get_Geometry(new Options()).FirstOrDefault(geoObject => geoObject is Mesh) as Mesh;
    }
}
