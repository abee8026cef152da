/*
 * Splits four index-aligned lists (left, lz, right, rz) into consecutive PairLftRght chunks. A cut
 * falls after any index where the next left or right point lies within minLen of the current one
 * in plan, with Z flattened by Z00. lz, r and rz are read at l's indexes, so each needs at least
 * as many items as l.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using WalEditorAdvancedData;

using static GeometryHelpers;

namespace WalEditorAdvanced.PointsWork
{
    internal class DropSplitterPairLftRght
    {
        public DropSplitterPairLftRght()
        {

        }
        static public List<PairLftRght> Run(List<XYZ> l, List<XYZ> lz, List<XYZ> r, List<XYZ> rz, double minLen = 0.001)
        {
            List<PairLftRght> pairTopDowns = new List<PairLftRght>();
            int currPos = 0;

            while (l.Count > currPos + 1)
            {
                // Example: l has 4 points and l[1], l[2] coincide in plan. The first chunk takes
                // indexes 0..1, the lists keep the last 2 points, and the scan restarts at 0.
                if(Z00(l[currPos]).DistanceTo(Z00(l[currPos + 1])) < minLen 
                    || Z00(r[currPos]).DistanceTo(Z00(r[currPos + 1])) < minLen)
                {
                    PairLftRght w = new PairLftRght(
                        l.Take(currPos + 1).ToList(),
                        lz.Take(currPos + 1).ToList(),
                        r.Take(currPos + 1).ToList(),
                        rz.Take(currPos + 1).ToList());
                    pairTopDowns.Add(w);

                    l = l.Skip(currPos + 1).ToList();
                    lz = lz.Skip(currPos + 1).ToList();
                    r = r.Skip(currPos + 1).ToList();
                    rz = rz.Skip(currPos + 1).ToList();

                    currPos = 0;
                }
                else
                {
                    currPos++;
                }
            }

            // Whatever remains after the last cut, even one point, becomes the final chunk. Empty
            // input gives an empty result.
            if (l.Count > 0)
            {
                currPos = l.Count;
                PairLftRght w = new PairLftRght(
                    l.Take(currPos).ToList(),
                    lz.Take(currPos).ToList(),
                    r.Take(currPos).ToList(),
                    rz.Take(currPos).ToList());
                pairTopDowns.Add(w);
            }


            return pairTopDowns;
        }

    }
}
