// Stand-in for the host (Revit API): creation of solids, computed as polygon faces.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class GeometryCreationUtilities
    {
        /// <summary>Extrudes each loop (tessellated to a polygon): a bottom face, a top face and one side face per edge.</summary>
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDirection, double extrusionDistance)
        {
            XYZ offset = extrusionDirection.Normalize() * extrusionDistance;
            var faces = new List<Face>();
            foreach (CurveLoop loop in profileLoops)
            {
                List<XYZ> bottom = new List<XYZ>();
                foreach (Curve curve in loop)
                    bottom.AddRange(curve.Tessellate().Take(curve.Tessellate().Count - 1));
                List<XYZ> top = bottom.Select(p => p + offset).ToList();
                faces.Add(new Face(bottom));
                faces.Add(new Face(top));
                for (int i = 0; i < bottom.Count; i++)
                {
                    int next = (i + 1) % bottom.Count;
                    faces.Add(new Face(new List<XYZ> { bottom[i], bottom[next], top[next], top[i] }));
                }
            }
            return new Solid(faces);
        }
    }
}
