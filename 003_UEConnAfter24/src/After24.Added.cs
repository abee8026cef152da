using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using FenriTro.Refactoring;

namespace UEConnAfter24
{
    // Members of After24 that its callers name and no part holds.
    public partial class After24
    {
        /// <summary>
        /// Adds the triangle edges of a topography surface's mesh that reach into the rectangle;
        /// elements of other kinds add nothing.
        /// </summary>
        private static void b(ref List<Curve> tLs, Element topo, UESettings.ExtremumCoords ec)
        {
            if (!(topo is TopographySurface surface))
                return;

            foreach (GeometryObject geometry in surface.get_Geometry(new Options { ComputeReferences = true }))
            {
                if (!(geometry is Mesh mesh))
                    continue;

                for (int i = 0; i < mesh.NumTriangles; i++)
                {
                    MeshTriangle triangle = mesh.get_Triangle(i);
                    for (int k = 0; k < 3; k++)
                    {
                        XYZ p0 = triangle.get_Vertex(k);
                        XYZ p1 = triangle.get_Vertex((k + 1) % 3);
                        if (InBox2(p0, p1, ec))
                            AddLineIfLong(p0, p1, ref tLs);
                    }
                }
            }
        }

        /// <summary>
        /// The edges of the top (or bottom) faces of the elements of type T among the ids, as
        /// segments of their tessellation that reach into the rectangle.
        /// </summary>
        private static List<Curve> GetFloorTopOrBottomGeometry<T>(Document doc, ICollection<ElementId> ids, bool isTop,
            double minX, double minY, double maxX, double maxY) where T : HostObject
        {
            List<Curve> curves = new List<Curve>();

            foreach (ElementId id in ids)
            {
                if (!(doc.GetElement(id) is T host))
                    continue;

                IList<Reference> faceRefs = isTop ? HostObjectUtils.GetTopFaces(host) : HostObjectUtils.GetBottomFaces(host);
                foreach (Reference faceRef in faceRefs)
                {
                    if (!(host.GetGeometryObjectFromReference(faceRef) is Face face))
                        continue;

                    foreach (EdgeArray loop in face.EdgeLoops)
                    {
                        foreach (Edge edge in loop)
                        {
                            IList<XYZ> points = edge.Tessellate();
                            for (int i = 1; i < points.Count; i++)
                            {
                                if (SegmentInBox(points[i - 1], points[i], minX, maxX, minY, maxY))
                                    AddLineIfLong(points[i - 1], points[i], ref curves);
                            }
                        }
                    }
                }
            }

            return curves;
        }
    }
}
