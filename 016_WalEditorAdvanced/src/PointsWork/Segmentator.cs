/*
 * Turns each wall's ordered point list into segments between consecutive points and appends them
 * to pntsSegment. n points give n - 1 segments, and fewer than two points give none.
 */
using System.Collections.Generic;
using WalEditorAdvancedData;
using static WalEditorAdvancedData.WallData;


namespace WalEditorAdvanced.PointsWork
{
    internal static class Segmentator
    {
        public static void Cast(ref List<WallData> data)
        {
            for (int i = 0; i <= data .Count -1; i++)
            {
                for (int j = 0; j <= data[i].pnts.Count - 2; j++)
                {
                    var s = new ExpandedSegment();
                    s.p0 = data[i].pnts[j];
                    s.p1 = data[i].pnts[j + 1];
                    data[i].pntsSegment.Add(s);
                }
            }
        }
    }
}
