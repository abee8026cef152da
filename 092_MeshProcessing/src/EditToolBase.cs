using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

/// <summary>
/// The edits a session makes to the triangulated terrain.
/// </summary>
internal interface EditToolBase
{
    void UpdateUIDocument(UIDocument uiDocument);

    void SetPoints(IList<XYZ> points);

    void RemovePoint(XYZ point);

    void AddSplitLine(XYZ start, XYZ end);

    void RaisePoints(IList<XYZ> points, double offset);

    void SetElevation(IList<XYZ> points, double offset);

    void MovePoints(IList<XYZ> points, XYZ offset);
}
