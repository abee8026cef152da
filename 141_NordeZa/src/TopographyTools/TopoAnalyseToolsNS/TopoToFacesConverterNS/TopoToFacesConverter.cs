/*
 * Turns a topography surface into a flat list of Revit faces, building one small solid per mesh
 * triangle. Convert reads the topography's geometry with the given options, applies the transform
 * and takes the first Mesh. Each of that mesh's triangles passes through GetFaceFromMeshTriangle,
 * and the face lists it returns are concatenated in triangle order.
 */
using System.Collections.Generic;
using System.Linq;
using NordeZa.InnerToolsNS;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace NordeZa.TopographyTools.TopoAnalyseToolsNS.TopoToFacesConverterNS
{
    internal class TopoToFacesConverter : ITopoToFacesConverter
    {
        public IList<Face> Convert(TopographySurface topo, Options options, Transform transform)
        {
            var geometry = GetTopoMesh(topo, options, transform);
            return Enumerable.Range(0, geometry.NumTriangles).Select(geometry.get_Triangle)
                .SelectMany(GetFaceFromMeshTriangle).ToList();
        }

        /// <summary>
        /// Builds a one-triangle tessellated face and returns the faces of the Solid made from it.
        /// If the result is not a Solid, or any step throws, the triangle contributes nothing
        /// instead of aborting the whole conversion.
        /// </summary>
        private IEnumerable<Face> GetFaceFromMeshTriangle(MeshTriangle triangle)
        {
            try
            {
                var points = Enumerable.Range(0, 3).Select(triangle.get_Vertex).ToList();
                var tf = new TessellatedFace(points, ElementId.InvalidElementId);
                var solid = GeometryCreationTools.GeometryObjectFromFaces(new List<TessellatedFace> { tf }) as Solid;
                var faces = solid?.Faces.Cast<Face>();
                return faces ?? Enumerable.Empty<Face>();
            }
            catch
            {
                return Enumerable.Empty<Face>();
            }
        }

        private Mesh GetTopoMesh(TopographySurface topo, Options options, Transform transform)
        {
            return topo.get_Geometry(options).GetTransformed(transform).FirstOrDefault(x => x is Mesh) as Mesh;
        }
    }
}
