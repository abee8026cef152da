using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// SetSnapDocument comes before SnapPoint; ClearSnapping drops the snap state.
/// </summary>
internal interface IPointSnapper
{
    CurveAnchor SnapPoint(XYZ point);

    void SetSnapDocument(Document doc);

    void ClearSnapping();
}
