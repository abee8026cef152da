using Autodesk.Revit.DB;

/// <summary>
/// SetSnapDocument comes before SnapPoint; ClearSnapping drops the snap state.
/// </summary>
internal interface IPointSnapper
{
    CurveAnchor SnapPoint(XYZ point);

    void SetSnapDocument(Document doc);

    void ClearSnapping();
}
