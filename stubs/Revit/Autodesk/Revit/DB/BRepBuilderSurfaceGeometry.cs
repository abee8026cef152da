// Stand-in for the host (Revit API): the surface of a face that a BRepBuilder adds.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class BRepBuilderSurfaceGeometry
    {
        private BRepBuilderSurfaceGeometry(RuledSurface surface)
        {
            Surface = surface;
        }

        public static BRepBuilderSurfaceGeometry Create(Surface surface, object surfaceEnvelope) => new BRepBuilderSurfaceGeometry((RuledSurface)surface);

        /// <summary>A NURBS surface; the builder makes each face planar from its loop, so its control net is not kept.</summary>
        public static BRepBuilderSurfaceGeometry CreateNURBSSurface(int degreeU, int degreeV, IList<double> knotsU, IList<double> knotsV, IList<XYZ> controlPoints, bool bReverseOrientation, BoundingBoxUV surfaceEnvelope) =>
            new BRepBuilderSurfaceGeometry(null);

        public static BRepBuilderSurfaceGeometry CreateNURBSSurface(int degreeU, int degreeV, IList<double> knotsU, IList<double> knotsV, IList<XYZ> controlPoints, IList<double> weights, bool bReverseOrientation, BoundingBoxUV surfaceEnvelope) =>
            new BRepBuilderSurfaceGeometry(null);

        internal RuledSurface Surface { get; }
    }
}
