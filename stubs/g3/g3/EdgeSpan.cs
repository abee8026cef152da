// Stand-in for geometry3Sharp (g3): an open chain of points along a mesh (a cut that does not close).
using System.Collections.Generic;

namespace g3
{
    public class EdgeSpan
    {
        public List<Vector3d> Vertices = new List<Vector3d>();

        public DCurve3 ToCurve() => new DCurve3(Vertices, false);
    }
}
