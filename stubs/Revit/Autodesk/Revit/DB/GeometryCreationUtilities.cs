// Stand-in for the host (Revit API): builds solids from loops.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class GeometryCreationUtilities
    {
        /// <summary>Extrudes the loops (first the outer one; its corners as a polygon) along the direction: a bottom face, a top face and a side face per edge.</summary>
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            var offset = extrusionDir.Normalize() * extrusionDist;
            var loops = profileLoops.Select(l => (IList<XYZ>)l.Select(c => c.GetEndPoint(0)).ToList()).ToList();
            var bottom = new PlanarFace(loops.Select(l => (IList<XYZ>)l.Reverse().ToList()).ToList());
            var top = new PlanarFace(loops.Select(l => (IList<XYZ>)l.Select(p => p + offset).ToList()).ToList());
            var faces = new List<Face> { bottom, top };
            foreach (var loop in loops)
                for (var i = 0; i < loop.Count; i++)
                {
                    var a = loop[i];
                    var b = loop[(i + 1) % loop.Count];
                    faces.Add(new PlanarFace(new List<IList<XYZ>> { new List<XYZ> { a, b, b + offset, a + offset } }));
                }
            return new Solid(faces);
        }
    }
}
