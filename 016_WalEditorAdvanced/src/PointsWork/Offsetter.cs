/*
 * Builds a new curve shifted sideways by offset. Arcs go through three shifted points, ellipses
 * grow both radii, and lines move along a horizontal perpendicular. Zero offset returns the same
 * instance, and other curve kinds return null.
 */
using static GeometryHelpers;
using Autodesk.Revit.DB;

namespace WalEditorAdvanced.PointsWork
{
    class Offsetter
    {
        public Offsetter() { }

        static public iCurve CreateOffset(double offset, iCurve iC)
        {
            if (offset == 0)
                return iC;
            if (iC.isArc())
            {
                iCurve cur = iC;

                // Each point moves along its radius from the centre, so a positive offset enlarges
                // the arc. Arc.Create takes start, end, then a point on the arc.
                var v1 = (cur.StartPoint() - cur.Center()).Normalize();
                var v2 = (cur.MidPoint() - cur.Center()).Normalize();
                var v3 = (cur.EndPoint() - cur.Center()).Normalize();

                var np1 = cur.StartPoint() + v1 * offset;
                var np2 = cur.MidPoint() + v2 * offset;
                var np3 = cur.EndPoint() + v3 * offset;

                return (new iCurve(Arc.Create(np1, np3, np2)));
            }
            if (iC.isEllipse())
            {
                Ellipse e = iC.C as Ellipse;
                return new iCurve(Ellipse.CreateCurve(e.Center, e.RadiusX + offset, e.RadiusY + offset, e.XDirection, e.YDirection, e.GetEndParameter(0), e.GetEndParameter(1)));
            }
            else if (iC.isLine())
            {
                iCurve iLine = iC;

                XYZ line = iLine.EndPoint() - iLine.StartPoint();
                // Turning the direction 90° counter-clockwise in XY gives the left normal. For
                // example, a line along +X moves towards +Y for a positive offset.
                XYZ perp = new XYZ(-line.Y, line.X, 0).Normalize();

                XYZ np1 = iLine.StartPoint() + perp * offset;
                XYZ np2 = iLine.EndPoint() + perp * offset;

                return new iCurve(Line.CreateBound(np1, np2));
            }
            else
                return null;
        }
    }
}
