/*
 * Declares Init, which takes a Revit Document, plus Visualise overloads for lists of MeshTriangle
 * and MeshPoint values.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace EnvTopo.Entities.TrianglesVisualiserNS
{
    public interface ITrianglesVisualiser
    {
        void Init(Document doc);
        void Visualise(IList<GeometryEntities.MeshTriangle> triangles);
        void Visualise(IList<GeometryEntities.MeshPoint> points);
    }
}
