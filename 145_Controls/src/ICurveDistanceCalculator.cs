using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Gives distances from one curve to a list of curves, or to the curves held in an RTree.
/// </summary>
internal interface ICurveDistanceCalculator
{
    IList<double> GetCurveDistances(IList<Curve> curves, Curve curve);

    IList<double> GetCurveDistancesFromTree(RTree.RTree<Curve> tree, Curve curve);
}
