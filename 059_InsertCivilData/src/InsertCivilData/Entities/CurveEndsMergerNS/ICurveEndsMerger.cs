/*
 * Declares merging the ends of a list of CivilCurve objects within a maximum distance, returning a
 * list of CivilCurve objects.
 */
using InsertCivilData.Entities.MultiCurveNS;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace InsertCivilData.Entities.CurveEndsMergerNS
{
    internal interface ICurveEndsMerger
    {
        IList<CivilCurve> MergeEnds(IList<CivilCurve> civilCurves, double maxDistance);
    }
}
