using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FloorToToposolidConverter.Entities.XYZComparerNS
{
    /// <summary>
    /// Merges points within a tolerance and finds the kept point nearest to another.
    /// </summary>
    public interface IRTreeXYZComparer
    {
        IList<XYZ> InitialiseAndDistinct(IList<XYZ> points, double tolerance, bool isFlat);

        XYZ Nearest(XYZ point, double tolerance);
    }
}
