using Autodesk.Revit.DB;

/// <summary>
/// The meaning of the bool is set by the implementation.
/// </summary>
internal interface ICurveTrimmer
{
    IList<Curve> TrimCurves(Element element, IList<Curve> curves, bool flag);
}
