/*
 * Joins the consecutive offset segments of arc walls. Each left and right segment's end is moved
 * to where its line meets the next segment's line, and the next segment then starts at that point.
 * As a result the chords of each side meet at one shared point. Walls on a straight curve are left
 * as they are.
 */
using System.Collections.Generic;
using WalEditorAdvancedData;
using WalEditorAdvanced.Enums;

namespace WalEditorAdvanced.PointsWork
{
    internal static class SegmentTrimmer
    {
        public static void Trimm(ref List<WallData> dt)
        {
            for (int j = 0; j < dt.Count; j++)
            {
                var iC = new iCurve(dt[j].CrvZ0);
                if (iC.isArc())
                {
                    for (int i = 0; i < dt[j].pntsSegment.Count - 1; i++)
                    {
                        Trimm(dt[j]);
                    }
                    continue;
                }
            }
        }

        public static void Trimm(WallData dt)
        {
            var iC = new iCurve(dt.CrvZ0);
            if (!iC.isArc())
            {
                return;
            }
            // Expects LeftSegm and RightSegm to be at least as long as pntsSegment, as
            // SegmentShifter leaves them. Each pass trims the pair at i and i + 1.
            for (int i = 0; i < dt.pntsSegment.Count - 1; i++)
            {
                dt.LeftSegm[i].p1 = Intersecator.GetIntersectLines(
                    dt.LeftSegm[i].p0, dt.LeftSegm[i].p1,
                    dt.LeftSegm[i + 1].p0, dt.LeftSegm[i + 1].p1, StartEnd.End);

                // The next segment starts at the new end, so the two chords share one point.
                dt.LeftSegm[i + 1].p0 = dt.LeftSegm[i].p1;

                dt.RightSegm[i].p1 = Intersecator.GetIntersectLines(
                    dt.RightSegm[i].p0, dt.RightSegm[i].p1,
                    dt.RightSegm[i + 1].p0, dt.RightSegm[i + 1].p1, StartEnd.End);

                dt.RightSegm[i + 1].p0 = dt.RightSegm[i].p1;
            }
        }
    }
}
