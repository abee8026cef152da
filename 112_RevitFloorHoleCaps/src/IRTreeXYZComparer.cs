using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RevitFloorHoleCaps
{
    /// <summary>
    /// Merges points closer than a tolerance and finds the kept point nearest to another.
    /// </summary>
    internal interface IRTreeXYZComparer
    {
        IList<XYZ> InitialiseAndDistinct(IList<XYZ> points, double tolerance, bool isFlat);

        XYZ Nearest(XYZ point, double tolerance);
    }
}
