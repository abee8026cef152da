/*
 * Joins the ends of civil curves that lie within the given maximum distance of each other.
 */
using System.Collections.Generic;
using InsertCivilData.Entities.MultiCurveNS;

namespace InsertCivilData.Entities.CurveEndsMergerNS
{
    internal interface ICurveEndsMerger
    {
        void MergeEnds(IList<CivilCurve> civilCurves, double maxDistance);
    }
}
