using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on TopographyCurveIntersector, its implementation.
/// </summary>
internal interface ICurveLengthCalculator
{
    IList<double> MeasureCurve( TopographySurface topography, Curve curve);
}
