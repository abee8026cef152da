/*
 * Declares tolerance-based comparison over XYZ lists. The 0.001 default tolerance applies whenever
 * a caller omits it, and isFlat defaults to false.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS
{
    public interface IRTreeXYZComparer
    {
        IList<XYZ> InitialiseAndDistinct(IList<XYZ> points, double tolerance = 0.001, bool isFlat = false);
        XYZ Nearest(XYZ point, double tolerance = 0.001);
        /// <summary>
        /// Unlike the other two members, this one has no default tolerance, so every caller passes
        /// one explicitly.
        /// </summary>
        IList<XYZ> AddPointsWithTolerance(IList<XYZ> points, IList<XYZ> newPoints, double tolerance);
    }
}
