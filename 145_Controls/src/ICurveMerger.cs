using Autodesk.Revit.DB;

/// <summary>
/// Combines two curve lists into one.
/// </summary>
internal interface ICurveMerger
{
    IList<Curve> MergeCurves(Document doc, IList<Curve> firstCurves, IList<Curve> secondCurves);
}
