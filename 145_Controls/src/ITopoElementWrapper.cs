/*
 * Wraps one topography element. Type holds its settable TopoKind, and Id and Document are
 * read-only properties paired with the SetElementId and SetDocument methods. SetCurves and Project
 * are each overloaded, taking either general curves, points or lines.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Controls;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface ITopoElementWrapper
{
    TopoKind Type { get; set; }

    ElementId Id { get; }

    Document Document { get; }

    void SetPointsAndHeights(IList<CurveAnchor> anchors, IList<double> heights);

    void SetPointsAndOffset(IList<CurveAnchor> anchors, XYZ offset);

    IList<XYZ> Project(IList<XYZ> points);

    void SetCurves(IList<Curve> curves);

    void SetElementId(ElementId id);

    IList<BoundingBoxXYZ> GetBoundingBoxes(View view);

    void SetCurves(IList<Line> lines);

    void Project(IList<Line> lines);

    void SetHeight(double height);

    Mesh CreateMeshBetween(XYZ first, XYZ second);

    void SetDocument(Document doc);
}
