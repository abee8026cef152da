/*
 * Selects the groups whose curved walls kept their shape and only moved or turned. For every arc
 * or ellipse wall, the curve rebuilt from the stored tracker is compared with the current curve by
 * radii and length, and then compare must match three points after a shift and a rotation in plan.
 * Groups where every wall passes go to trueSingles. compare leaves the offset and angle it found
 * in Transmitter.
 */
using System;
using Autodesk.Revit.DB;
using WalEditorAdvanced.Common;
using WalEditorAdvanced.StorageWork;
using WalEditorAdvancedData;
using SFN = WalEditorAdvanced.StorageWork.SFN;

namespace WalEditorAdvanced.Updaters.WallChangeUpdater.VariantsCheckers;

internal static class PositionAndRotationChecker
{
    /// <summary>Общие константы для работы с допусками.</summary>
    private static double eps = 0.00001;

    internal static bool Run(CuttingManager trueGroups, out CuttingManager trueSingles)
    {
        var flag = false;
        trueSingles = new CuttingManager();

        for (var i = 0; i < trueGroups.listCutting.Count; i++)
        {
            var cutting = trueGroups.listCutting[i];
            var rc = true;
            for (var j = 0; j < cutting.wallAndFis.Count; j++)
            {
                var wall = cutting.wallAndFis[j].Item1;
                var wt = wall.ReadWallTracker();

                var ic = wall.ToiCurve();
                // Walls that are neither arcs nor ellipses run no test, so a group of straight
                // walls always passes.
                if (ic.isArc())
                {
                    var arc = wt.GetCurve() as Arc;
                    // Revit's Arc.Create takes the two ends and then a point on the arc, so this
                    // builds the current arc through its start, end and middle.
                    var arc0 = Arc.Create(ic.StartPoint(), ic.EndPoint(), ic.MidPoint());

                    if (Math.Abs(arc.Radius - arc0.Radius) > eps)
                    {
                        rc = false;
                        break;
                    }

                    if (Math.Abs(arc.Length - arc0.Length) > eps)
                    {
                        rc = false;
                        break;
                    }

                    // Tracker points are read as start, middle and end, in the same order as p11,
                    // p22 and p33.
                    var p1 = wt.pnts[0];
                    var p2 = wt.pnts[1];
                    var p3 = wt.pnts[2];

                    var p11 = ic.StartPoint();
                    var p22 = ic.MidPoint();
                    var p33 = ic.EndPoint();
                    if (!compare(p1, p2, p3, p11, p22, p33))
                    {
                        rc = false;
                        break;
                    }
                }

                if (ic.isEllipse())
                {
                    var ellipse = wt.GetCurve() as Autodesk.Revit.DB.Ellipse;
                    var ellipse0 = ic.C as Autodesk.Revit.DB.Ellipse;
                    if (Math.Abs(ellipse.RadiusX - ellipse0.RadiusX) > eps)
                    {
                        rc = false;
                        break;
                    }

                    if (Math.Abs(ellipse.RadiusY - ellipse0.RadiusY) > eps)
                    {
                        rc = false;
                        break;
                    }

                    if (Math.Abs(ellipse.Length - ellipse0.Length) > eps)
                    {
                        rc = false;
                        break;
                    }


                    var p1 = wt.pnts[0];
                    // For ellipses the middle sample is the second tessellation point of each
                    // curve, while the ends come from the tracker and from the current curve.
                    var p2 = ellipse.Tessellate()[1];
                    var p3 = wt.pnts[1];

                    var p11 = ellipse0.GetEndPoint(0);
                    var p22 = ellipse0.Tessellate()[1];
                    var p33 = ellipse0.GetEndPoint(1);
                    if (!compare(p1, p2, p3, p11, p22, p33))
                    {
                        rc = false;
                        break;
                    }
                }
            }

            if (rc)
            {
                trueSingles.Add(cutting);
                flag = true;
            }
        }

        return flag;
    }


    /// <summary>
    /// Проверяет совпадение точек (p1, p2, p3) из трекера с точками (p11, p22, p33) стены
    /// <para>Точки (p11, p22, p33) смещаются так, чтобы p11 совпала с p1, </para>
    /// <para>а точки (p1, p2, p3) поворачиваются вокруг p1 в плоскости XY </para>
    /// </summary>
    private static bool compare(XYZ p1, XYZ p2, XYZ p3, XYZ p11, XYZ p22, XYZ p33)
    {
        // The shared Transmitter values are cleared and rewritten on each call, so after Run they
        // hold the offset and angle of the last wall compared.
        Transmitter.vectOffsetPnR = null;
        Transmitter.anglePnR = null;
        // Example: p1 (0,0,0) and p11 (5,2,0) give an offset of (5,2,0); after it is subtracted,
        // p11 equals p1, so both triples share the same first point.
        var offset = p11 - p1;
        Transmitter.vectOffsetPnR = offset;
        p11 -= offset;
        p22 -= offset;
        p33 -= offset;

        var vectP1P3 = p3 - p1;
        var vectP11P33 = p33 - p11;
        var angle = Fn.AngleToCounterClockwise(vectP1P3, vectP11P33);
        Transmitter.anglePnR = angle;


        // вращение точек трекера вокруг p1
        var transRotation = Transform.CreateRotationAtPoint(XYZ.BasisZ, angle, p1);
        // p1 is the rotation centre and already equals p11, so the first distance test holds up to
        // rounding, and the middle and end points decide the result.
        p1 = transRotation.OfPoint(p1);
        p2 = transRotation.OfPoint(p2);
        p3 = transRotation.OfPoint(p3);
        if (p1.DistanceTo(p11) > eps) return false;

        if (p2.DistanceTo(p22) > eps) return false;
        if (p3.DistanceTo(p33) > eps) return false;
        return true;
    }

    /// <summary>
    /// Возвращает точку pnt, повернутую вокруг точки pnt2 на заданный угол в плоскости XY
    /// </summary>
    /// <param name="pnt">поворачиваемая точка</param>
    /// <param name="pnt2">центр поворота</param>
    /// <param name="angle">угол поворота</param>
    public static XYZ GetPointOnAngle(XYZ pnt, XYZ pnt2, double angle)
    {
        // This is a plain rotation in XY. Turning pnt (2,1,z) about (1,1) by π/2 gives dx 1 and dy
        // 0, so rx is 0, ry is 1 and the result is (1,2,z); the Z of pnt is kept.
        var cos = Math.Cos(angle);
        var sin = Math.Sin(angle);
        var dx = pnt.X - pnt2.X;
        var dy = pnt.Y - pnt2.Y;
        var rx = dx * cos - dy * sin;
        var ry = dx * sin + dy * cos;
        return new XYZ(rx + pnt2.X, ry + pnt2.Y, pnt.Z);
    }
}
