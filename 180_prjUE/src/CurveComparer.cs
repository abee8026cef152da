/*
 * Removes duplicate curves when it is passed to Distinct. Two curves count as equal when their
 * endpoints match in either direction, using XYCompare with a tolerance of 0.01. The constant hash
 * puts every curve in one bucket, so Distinct always falls back to Equals.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Architecture;

using System.Collections.Generic;

namespace prjUE
{
    internal class CurveComparer : IEqualityComparer<Curve>
    {
        public bool Equals(Curve crv1, Curve crv2)
        {
            if (mFunction.XYCompare(crv1.GetEndPoint(0), crv2.GetEndPoint(0), FlyFrom.Center, false, 0.01) & mFunction.XYCompare(crv1.GetEndPoint(1), crv2.GetEndPoint(1), FlyFrom.Center, false, 0.01)) return true;
            if (mFunction.XYCompare(crv1.GetEndPoint(0), crv2.GetEndPoint(1), FlyFrom.Center, false, 0.01) & mFunction.XYCompare(crv1.GetEndPoint(1), crv2.GetEndPoint(0), FlyFrom.Center, false, 0.01)) return true;
            return false;
        }

        public int GetHashCode(Curve obj)
        {
            return 0;
        }
    }
}
