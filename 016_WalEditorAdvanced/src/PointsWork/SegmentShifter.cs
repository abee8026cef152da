/*
 * Builds offset copies of each wall's segments on both sides. Every segment in pntsSegment gets a
 * copy shifted by depth, appended to LeftSegm, and a copy shifted by -depth, appended to
 * RightSegm, so both lists follow the segment order. Each end keeps its original Z and only its
 * plan position moves. Calls append rather than replace, so running Shift twice on the same data
 * doubles both lists.
 */
using System;
using System.Collections.Generic;
using WalEditorAdvanced;
using Autodesk.Revit.DB;
using System.Linq;
using WalEditorAdvancedData;
using static WalEditorAdvancedData.WallData;

namespace WalEditorAdvanced.PointsWork
{
    internal static class SegmentShifter
    {
        public static void Shift(Document doc, double depth, ref List<WallData> data)
        {
            for (int i = 0; i < data.Count; i++)
            {
                Shift(doc, depth, data[i]);
            }
        }
        public static void Shift(Document doc, double depth, WallData data)
        {
            for (int j = 0; j <= data.pntsSegment.Count-1; j++)
            {
                // The sign of depth alone decides the side.
                data.LeftSegm.Add(Sift(depth, data.pntsSegment[j], data.CrvZ0, data.wall));
                data.RightSegm.Add(Sift(-depth, data.pntsSegment[j], data.CrvZ0, data.wall));
            }
        }
        private static ExpandedSegment Sift(double depth, ExpandedSegment ES, Curve z00,Wall w)
        {
            // The wall's plan curve, not the segment itself, decides whether the arc or line
            // handling is used.
            var iCZero = new iCurve (z00);
            return new ExpandedSegment()
            {
                p0 = Sifter(ES.p0, ES.p1, depth, true, iCZero, w),
                p1 = Sifter(ES.p0, ES.p1, depth, false, iCZero, w),
            };
        }

        /// <summary>
        /// Moves a segment end across by depth. On an arc, the end is moved along the radius from
        /// the centre onto the offset arc. On a line, the whole segment is offset and the matching
        /// end of the offset segment is taken.
        /// </summary>
        private static XYZ Sifter(XYZ curve0start, XYZ curve0End, double depth, bool firstOrSecondPoint, iCurve IC,Wall w)
        {
            var p = firstOrSecondPoint ? curve0start : curve0End;
            if (IC.isArc())
            {
                var iccCenter01 = new iCurve(IC.ToArc().Center, Fn.Z00(p));
                var off = iccCenter01.GetVector(true);
                // The ray from the centre toward p is lengthened to 5 · Radius times off, so that
                // it can reach the offset arc.
                iccCenter01 = new iCurve(IC.ToArc().Center, IC.ToArc().Center + 5 * off * IC.ToArc().Radius);
                var icShiftedOnly = new iCurve(IC.CreateSunOffset(depth));
                var inters01 = iccCenter01.GetIntersection(icShiftedOnly);
                if (inters01 !=null && inters01.Count > 0)
                {
                    var np = inters01.FirstOrDefault();
                    return Fn.ZUpp (np, p.Z);
                }
                else
                {
                    // When the ray misses the offset arc, an end of the offset arc within 0.001 of
                    // the ray is accepted. This covers p lying at an arc end; any other miss
                    // throws.
                    var tol = 0.001;
                    if (iccCenter01.Distance(icShiftedOnly.StartPoint()) < tol)
                    {
                        return Fn.ZUpp(icShiftedOnly.StartPoint(), p.Z);
                    }
                    if (iccCenter01.Distance(icShiftedOnly.EndPoint()) < tol)
                    {
                        return Fn.ZUpp(icShiftedOnly.EndPoint(), p.Z);
                    }

                    throw new Exception("НЕТ ИНТЕРСЕЧЕНИЯ В GetParalCirvCenter  в процедуре Опупскоры");
                }
            }


            // On a line the segment is dropped to Z 0 before offsetting, and p's Z is put back
            // afterwards.
            var iccShifted = new iCurve(curve0start, curve0End).iCurveUp(0, string.Empty);
            var shiftedLine = Offsetter.CreateOffset(depth, iccShifted);
            var np2 = firstOrSecondPoint ? shiftedLine.StartPoint() : shiftedLine.EndPoint();
            return Fn.ZUpp(np2, p.Z);
        }
    }
}
