using Autodesk.Revit.DB;

/// <summary>
/// Gives distances from one curve to a list of curves, or to the curves held in an RTree.
/// </summary>
internal interface ICurveDistanceCalculator
{
    IList<double> GetCurveDistances(IList<Curve> curves, Curve curve);

    IList<double> GetCurveDistancesFromTree(RTree.RTree<Curve> tree, Curve curve);
}
