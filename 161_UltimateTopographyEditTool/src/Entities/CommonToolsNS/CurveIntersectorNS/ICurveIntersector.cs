/*
 * Declares getting XYZ intersection points between two curve lists.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CurveIntersectorNS
{
    internal interface ICurveIntersector
    {
        IList<XYZ> GetInterPoints(IList<Curve> firstSet, IList<Curve> secondSet);
    }
}
