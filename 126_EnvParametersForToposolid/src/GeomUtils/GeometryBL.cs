/*
 * Builds a closed square CurveLoop at the origin in the XY plane, with sides ten times the
 * application's short curve tolerance. Line.CreateBound rejects curves shorter than that
 * tolerance, so this size keeps every edge valid. For r = 0.01 the square has sides of 0.1.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace EnvParametersForToposolid.GeomUtils
{
    public static class GeometryBL
    {
        public static CurveLoop CreateTempCurveLoop(Document doc)
        {
            CurveLoop result = null;

            double r = doc.Application.ShortCurveTolerance;
            Curve curve1 = Line.CreateBound(new XYZ(XYZ.Zero.X, XYZ.Zero.Y + 10 * r, XYZ.Zero.Z), XYZ.Zero);

            Curve curve2 = Line.CreateBound(XYZ.Zero, new XYZ(XYZ.Zero.X + 10 * r, XYZ.Zero.Y, XYZ.Zero.Z));

            Curve curve3 = Line.CreateBound(new XYZ(XYZ.Zero.X + 10 * r, XYZ.Zero.Y, XYZ.Zero.Z), new XYZ(XYZ.Zero.X + 10 * r, XYZ.Zero.Y + 10 * r, XYZ.Zero.Z));

            Curve curve4 = Line.CreateBound(new XYZ(XYZ.Zero.X + 10 * r, XYZ.Zero.Y + 10 * r, XYZ.Zero.Z), new XYZ(XYZ.Zero.X, XYZ.Zero.Y + 10 * r, XYZ.Zero.Z));

            // CurveLoop.Create needs each curve to start where the previous one ends. This order
            // runs (0,0)→(10r,0)→(10r,10r)→(0,10r)→(0,0).
            List<Curve> oList = new List<Curve>
            {
                curve2, curve3, curve4, curve1
            };
            result = CurveLoop.Create(oList);
            return result;
        }
    }
}
