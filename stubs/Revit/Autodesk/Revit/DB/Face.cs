// Stand-in for the host (Revit API): a planar face given by its outline polygon.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Face : GeometryObject
    {
        public Face(IList<XYZ> outline)
        {
            Outline = outline;
        }

        /// <summary>Stand-in only: the corners of the face, in order.</summary>
        public IList<XYZ> Outline { get; }

        /// <summary>A fan of triangles over the outline.</summary>
        public Mesh Triangulate() => new Mesh(Outline, Enumerable.Range(1, System.Math.Max(0, Outline.Count - 2)).Select(i => (0, i, i + 1)));
    }
}
