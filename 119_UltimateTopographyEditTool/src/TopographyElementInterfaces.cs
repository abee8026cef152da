/*
 * Declares internal contracts for working on a topography element. ITopographyElement wraps its
 * kind, id and document and carries point and surface edits. Around it sit a profile editor and a
 * surface editor that loads from a Toposolid or Floor. There are also a cloner, a distance
 * measurer and a builder that gets the wrapper from an element id or from points. Edits pass
 * profile points as IProfilePoint lists, with elevations as doubles.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IProfileEditor
{
    void Initialize(UIApplication uiapp, ITopographyElement modifableWorkingTopographyNode);
    /// <summary>
    /// ApplyElevations takes a second list of elevations for the points, while
    /// ApplyUniformElevation gives every listed point the same value.
    /// </summary>
    void ApplyElevations(IList<IProfilePoint> boundaryEdgeList, IList<double> elevationList);
    void ApplyUniformElevation(IList<IProfilePoint> boundaryEdgeList, double elevation);
    bool ContainsPoint(XYZ point);
    /// <summary>
    /// The bool result reports whether the points were moved, so the caller must check it.
    /// </summary>
    bool TryMovePoints(IList<IProfilePoint> boundaryEdgeList, XYZ point);
    void DeletePoints(IList<IProfilePoint> boundaryEdgeList);
    void HandlePointRemoval(IList<IProfilePoint> boundaryEdgeList);
    bool ContainsSurfacePoint(XYZ point);
    void SetTopography(ITopographyElement modifableWorkingTopographyNode);
    void LoadSurface(int segmentNo, UltimateTopographyEditTool.Common.EnumsNS.TopoElemType types);
    /// <summary>
    /// TrySetBoundary reports success as a bool, with isInReverse passed alongside the curve loops.
    /// </summary>
    bool TrySetBoundary(IList<Curve> curveLoops, bool isInReverse);
    bool IsCurveWithinBoundary(Curve curve);
    void SetLines(IList<Line> lineList);
    void OffsetSurface(double elevation);
    void SetSurfaceType(UltimateTopographyEditTool.Common.EnumsNS.TopoElemType toposolidType);
}

internal interface ITopoSurfaceEditor
{
    /// <summary>
    /// A surface can be loaded either from a Toposolid or from a Floor.
    /// </summary>
    void LoadToposolid(Toposolid toposolid);
    void LoadFloor(Floor floor);
    XYZ FlattenToPlane(XYZ point);
    void ApplyLoop(Boundary boundary);
    void ApplyCurveLoop(CurveLoop curveLoop);
    void SetPoints(IList<XYZ> pointList);
    void ApplyCurves(IList<Curve> curves);
}

internal interface ITransformer
{
    ITopographyElement Clone(ITopographyElement editablePointsNode);
}

internal interface IDistanceCalculator
{
    /// <summary>
    /// Returns a list of doubles measured from the curve list against one curve.
    /// </summary>
    IList<double> MeasureDistances(IList<Curve> pointList, Curve aItem);
}

internal interface ITopographyElement
{
    /// <summary>
    /// Type has a setter, so the element kind can be changed after creation, while Id and Document
    /// are read-only.
    /// </summary>
    UltimateTopographyEditTool.Common.EnumsNS.TopoElemType Type { get; set; }

    ElementId Id { get; }

    Document Document { get; }

    /// <summary>
    /// Points and elevations come as two lists, the same shape as ApplyElevations in
    /// IProfileEditor.
    /// </summary>
    void SetPointElevations(IList<IProfilePoint> points, IList<double> elevations);
    void MovePoints2(IList<IProfilePoint> points, XYZ offset);
    IList<XYZ> Evaluate(IList<XYZ> points);
    void AddPoints(IList<Curve> curves);
    void OnSurfaceChanged(ElementId elementId);
    IList<BoundingBoxXYZ> GetViewBoundingBoxes(View view);
    void AddPoints(IList<Line> lines);
    /// <summary>
    /// Evaluate has two forms: one returns a list of XYZ for the given points, and this one takes
    /// lines and returns nothing.
    /// </summary>
    void Evaluate(IList<Line> lines);
    void SetElevationOffset(double offset);
    /// <summary>
    /// Takes a minimum and a maximum point and returns a Revit Mesh.
    /// </summary>
    Mesh CreateMesh(XYZ minPoint, XYZ maxPoint);
    void DeleteSurface(Document doc);
}

internal interface ITopographyBuilder
{
    ITopographyElement GetGeometry(Document doc, ElementId elementId);
    /// <summary>
    /// Like ITopographyFactory, the builder works from an element id or from points, and this
    /// overload also takes the element kind.
    /// </summary>
    ITopographyElement GetGeometry(Document doc, IList<XYZ> points, UltimateTopographyEditTool.Common.EnumsNS.TopoElemType kind);
}
