using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace WalEditorAdvancedData
{
    internal class WallData
    {
        internal Wall wall; // Стена
        private readonly Curve crv; // Кривая стены
        internal List<XYZ> pnts = new List<XYZ>(); // Характерные точки стены
        internal List<ExpandedSegment> pntsSegment = new List<ExpandedSegment>();// Пары точек
        internal List<ExpandedSegment> LeftSegm = new List<ExpandedSegment>();
        internal List<ExpandedSegment> RightSegm = new List<ExpandedSegment>();
        internal List<XYZ> TopoProfile; // Профиль стены для создания стены с кривизной
        internal VoidGeometryData VGD;
        /// <summary>
        /// The given points list is kept by reference and may be reversed in place, so the caller
        /// sees the new order.
        /// </summary>
        public WallData(Wall wall, List<XYZ> points)
        {
            TopoProfile = points;
            this.wall = wall;
            crv = new iCurve(wall).iCurveUp().C;
            // Makes the profile start at the end point of the base curve, compared in plan, by
            // reversing it when the first point does not match within the document tolerance.
            if (!GeometryHelpers.isTolerance(wall.Document, GeometryHelpers.Z0(points[0]), GeometryHelpers.NiC(BaseCurve).EndPoint()))
            { points.Reverse(); }

        }

        internal Curve BaseCurve => crv;

        /// <summary>The wall's curve, which iCurveUp already put at height 0.</summary>
        internal Curve CrvZ0 => crv;

        internal class ExpandedSegment
        {
            public XYZ p0, p1;
        }
    }

}
