/*
 * InitialiseAndDistinct takes the point set, a tolerance and a flatness flag, and removes
 * duplicates; Nearest then looks up single points.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace CurveDrawerNS.Entities.Common.XYZComparerNS
{
    public interface IRTreeXYZComparer
    {
        IList<XYZ> InitialiseAndDistinct(IList<XYZ> points, double tolerance, bool isFlat);
        XYZ Nearest(XYZ point, double tolerance);
    }
}
