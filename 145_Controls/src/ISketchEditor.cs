/*
 * Sketch-editing contract: StartEditing takes the Revit application, while EditLines has four
 * overloads by input (anchors, lines, curves, points), two of which return the resulting anchors.
 * Select has three overloads, and CommitSketch, CancelSketch and ResetSketch close or restart the
 * edit.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ISketchEditor
{
    void StartEditing(UIApplication uiapp);

    void EditElement(ITopoElementWrapper element, bool flag);

    void EditLines(IList<CurveAnchor> anchors);

    void Select(IList<CurveAnchor> anchors);

    IList<CurveAnchor> EditLines(IList<Line> lines);

    bool IsPointEditable(CurveAnchor anchor);

    bool IsSketchEditable(SketchItem item);

    CurveAnchor Select(XYZ point);

    IList<CurveAnchor> FindPointsInRectangle(RTree.Rectangle rectangle);

    IList<CurveAnchor> EditLines(IList<Curve> curves);

    void Select();

    void RefreshSketch();

    void EditLines(IList<XYZ> points);

    void CommitSketch();

    void CancelSketch();

    void ResetSketch();
}
