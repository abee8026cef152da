/*
 * Reorders a list of curves in place so that, where possible, each curve begins at the previous
 * curve's end, and returns the same list. A curve that is joined by its end point is replaced by
 * its reversed copy. For each position it scans the later curves for the first whose start or end
 * lies within tolerance of the current end, and swaps that curve into the next slot. Lists of zero
 * or one curve come back unchanged.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal static class CurveChainer
{
    public static List<Curve> ChainCurves(List<Curve> edges)
    {
        if (edges.Count.Equals(0) || edges.Count.Equals(1))
        {
            return edges;
        }

        // 0.0833…/16 is 1/192, about 0.0052, which is a sixteenth of an inch in Revit's internal
        // feet; endpoints count as joined only when strictly closer than this.
        double num = 0.08333333333333333 / 16.0;
        bool firstReversed = false;

        for (int i = 0; i < edges.Count; i++)
        {
            bool flag = false;
            XYZ endPoint = edges[i].GetEndPoint(1);
            for (int j = i + 1; j < edges.Count; j++)
            {
                double num2 = edges[j].GetEndPoint(0).DistanceTo(endPoint);
                if (num > num2)
                {
                    if (i + 1 != j)
                    {
                        Curve value = edges[i + 1];
                        edges[i + 1] = edges[j];
                        edges[j] = value;
                    }

                    flag = true;
                    break;
                }

                num2 = edges[j].GetEndPoint(1).DistanceTo(endPoint);
                if (num > num2)
                {
                    if (i + 1 == j)
                    {
                        edges[i + 1] = edges[j].CreateReversed();
                    }
                    else
                    {
                        Curve value = edges[i + 1];
                        edges[i + 1] = edges[j].CreateReversed();
                        edges[j] = value;
                    }

                    flag = true;
                    break;
                }
            }

            // If nothing joins the end of the first edge, the chain may continue from its start.
            // The first edge is reversed once and i is reset so the search runs again from 0.
            if (i.Equals(0) && !flag && !firstReversed)
            {
                firstReversed = true;
                edges[i] = edges[i].CreateReversed();
                i--;
            }
        }

        return edges;
    }
}
