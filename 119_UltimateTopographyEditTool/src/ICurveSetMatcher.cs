using System;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using RTree;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on CurveSetComparer, its implementation.
/// </summary>
internal interface ICurveSetMatcher
{
    (IList<ElementId>, IList<Curve>) AreCurvesMatching(IList<CurveElement> selectedCurveElements, IList<Curve> selectedCurves);
    bool AreCurvesMatching(IList<Curve> selectedCurves, IList<Curve> updatedCurves);
}
