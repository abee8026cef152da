/*
 * Declares removing duplicate XYZ points within a tolerance, with a flatness flag, and finding the
 * nearest point within a tolerance.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.UnitsConverter;
using RTree;
using System.Collections.Generic;

namespace InsertCivilData.Entities.RTreeXYZComparerNS
{
    public interface IRTreeXYZComparer
    {
        List<XYZ> InitialiseAndDistinct(List<XYZ> points, double tolerance, bool isFlat);
        XYZ Nearest(XYZ point, double tolerance);
    }
}
