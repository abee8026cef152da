/*
 * Moves points of pntsNew onto the XY positions of pntsId while keeping their own Z. For each
 * reference point it collects pntsNew entries that match in plan within allowedOffset. One match
 * takes that point's X and Y; two matches take this and the next reference point; no match or more
 * than two throws.
 */
using Autodesk.Revit.DB;

using System.Collections.Generic;
using System.Linq;
using static GeometryHelpers;

namespace WalEditorAdvanced.PointsWork
{
    static class PointsCorrector
    {
        public static void Run(List<XYZ> pntsId, List<XYZ> pntsNew, double allowedOffset = 0.00001)
        {
            for (int i = 0; i < pntsId.Count; i++)
            {
                var tmpXY0 = Z00(pntsId[i]);

                var szToCorrect = pntsNew.Select((val, idx) => new p<XYZ, int>() { p = val, id = idx }).Where(x => AreEqual_XY(Z00(x.p), tmpXY0, allowedOffset)).ToList();

                if (szToCorrect.Count == 0)
                {
                    throw new System.Exception();
                }
                else if (szToCorrect.Count == 1)
                {
                    var z = szToCorrect[0].id;
                    var tmpNew = pntsId[i];

                    pntsNew[z] = new XYZ(tmpNew.X, tmpNew.Y, pntsNew[z].Z);
                }
                else if (szToCorrect.Count == 2)
                {

                    int ind0 = szToCorrect[0].id;
                    XYZ p0 = pntsId[i];

                    int ind1 = szToCorrect[1].id;
                    XYZ p1 = pntsId[i + 1];
                    pntsNew[ind0] = new XYZ(p0.X, p0.Y, pntsNew[ind0].Z);
                    pntsNew[ind1] = new XYZ(p1.X, p1.Y, pntsNew[ind1].Z);
                    // The next reference point was used for the second match, so the loop skips
                    // it.
                    i++;

                }
                else
                {
                    throw new System.Exception();
                }
            }


        }
    }
}
