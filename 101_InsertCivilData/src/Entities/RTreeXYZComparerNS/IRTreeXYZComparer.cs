/*
 * Public contract that removes duplicate Revit XYZ points within a tolerance and returns the
 * nearest point to a given one.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace InsertCivilData.Entities.RTreeXYZComparerNS
{
    public interface IRTreeXYZComparer
    {
        List<XYZ> InitialiseAndDistinct(List<XYZ> points, double tolerance, bool isFlat);
        XYZ Nearest(XYZ point, double tolerance);
    }
}
