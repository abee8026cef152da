using Autodesk.Revit.DB;

/// <summary>
/// The tuple returns a single curve list plus a list of curve loops for one element.
/// </summary>
internal interface ICurveLoopExtractor
{
    (IList<Curve>, IList<IList<Curve>>) ExtractCurveLoops(Document doc, ElementId id);
}
