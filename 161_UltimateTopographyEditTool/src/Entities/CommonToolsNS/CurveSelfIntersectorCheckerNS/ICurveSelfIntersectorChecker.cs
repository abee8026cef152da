/*
 * Declares two in-plane checks: whether one curve crosses itself, and whether a curve crosses any
 * of the given lines.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CurveSelfIntersectorCheckerNS
{
    internal interface ICurveSelfIntersectorChecker
    {
        bool IsCurveSelfIntersectingInPlane(Curve curves);
        bool DoIntersectAnyCurveInPlane(Curve curve, IList<Line> existedLines);
    }
}
