// Stand-in for the host (Revit API): finds the base of a solid seen as an extrusion along a direction.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ExtrusionAnalyzer
    {
        private readonly Face _base;

        private ExtrusionAnalyzer(Face extrusionBase)
        {
            _base = extrusionBase;
        }

        /// <summary>The base is the face that points most along the direction, projected onto the plane.</summary>
        public static ExtrusionAnalyzer Create(Solid solid, Plane plane, XYZ direction)
        {
            var face = solid.Faces.Cast<Face>().OrderByDescending(f => f.ComputeNormal(UV.Zero).DotProduct(direction)).First();
            var projected = face.GetEdgesAsCurveLoops().Select(l => (IList<XYZ>)l.Select(c => c.GetEndPoint(0)).Select(p => p - plane.Normal * (p - plane.Origin).DotProduct(plane.Normal)).ToList()).ToList();
            return new ExtrusionAnalyzer(new PlanarFace(projected));
        }

        public Face GetExtrusionBase() => _base;
    }
}
