/*
 * GetMissed compares reference and source points. isFLat defaults to false and tolerance to
 * 0.00001 when omitted.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PointsComparerNS
{
    internal interface IPointsComparer
    {
        IList<XYZ> GetMissed(IList<XYZ> reference, IList<XYZ> source, bool isFLat = false, double tolerance = 0.00001);
    }
}
