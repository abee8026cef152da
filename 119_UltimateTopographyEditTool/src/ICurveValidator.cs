using Autodesk.Revit.DB;
using RTree;
using System;
using System.Collections.Generic;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on CurveOverlapChecker, its implementation.
/// </summary>
internal interface ICurveValidator
{
    bool IsValidCurve(Curve curve);
    bool IsValidCurve(Curve curve, IList<Line> boundaryLines);
}
