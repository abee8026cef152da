// Stand-in for the host (Revit API): a flat face.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class PlanarFace : Face
    {
        /// <summary>Stand-in only: a flat face bounded by the given loops.</summary>
        public PlanarFace(IList<IList<XYZ>> loops) : base(loops) { }

        public XYZ FaceNormal => Normal;

        public XYZ Origin => Loops[0][0];

        internal override Face Transformed(Transform transform) =>
            new PlanarFace(Loops.Select(l => (IList<XYZ>)l.Select(transform.OfPoint).ToList()).ToList());
    }
}
