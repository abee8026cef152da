/*
 * Draws a temporary preview of the path sampled between two topography points, as straight
 * segments lifted 0.1 along Z and held in one DirectShape in the topography category.
 * ManageTopo(Document) must run first, since it sets the document and the lift transform that
 * every draw uses. ManageTopo with two points then samples and draws, reusing the same DirectShape
 * while it still exists, and ManageTopo() deletes it. The last inputs are kept so
 * ChangeLinesSketcherApplyMethodName can redraw the same points with the Min/Max choice flipped.
 * Creating, changing and deleting the shape are document changes, so callers run them inside a
 * Revit transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

sealed class ContourPreviewTool : ITopoManager {
    private readonly IEdgeSampler _edgeSampler;
    private readonly IInterfaceManager _interfaceManager;

    /// <summary>
    /// End coordinate of the last draw, or null when nothing has been drawn since the last reset.
    /// </summary>
    private XYZ _start;
    private ElementId _sketchedDirectShapeId;
    private Extremum _lineMinMaxAngle;
    private Document _doc;
    private Transform _transform;

    private ITopoPoint _firstPoint;
    private ITopoPoint _secondPoint;
    private IList<ITopoPoint> _selectedPoint3D;

    public ContourPreviewTool(IEdgeSampler edgeSampler, IInterfaceManager interfaceManager) {
        _edgeSampler = edgeSampler;
        _interfaceManager = interfaceManager;
    }

    public void ManageTopo(Document doc) {
        _start = null;
        _sketchedDirectShapeId = ElementId.InvalidElementId;
        _lineMinMaxAngle = Extremum.Min;
        _doc = doc;
        _transform = Transform.CreateTranslation(XYZ.BasisZ * 0.1);
    }

    public void ManageTopo(ITopoPoint firstPoint, ITopoPoint secondPoint, IList<ITopoPoint> selectedPointStableRef) {
        // Only the second point is compared, so if the first point moves while the second stays
        // within 1e-05 of the last drawn end, nothing is redrawn.
        if (_start != null && _start.DistanceTo(secondPoint.GetCoord()) < 1e-05) return;

        // Each new pair of points starts from Min, and only ChangeLinesSketcherApplyMethodName
        // switches it afterwards.
        _lineMinMaxAngle = Extremum.Min;
        DrawLine(firstPoint, secondPoint, selectedPointStableRef);
    }

    private void DrawLine(ITopoPoint firstPoint, ITopoPoint secondPoint, IList<ITopoPoint> selectedPointStableRef) {
        var xyzs = GetPoint(firstPoint, secondPoint, selectedPointStableRef, _lineMinMaxAngle);
        var curves = GetCurves(xyzs);
        var curvesWithStyle = GetCurvesWithStyle(curves);
        // Reuses the earlier shape if it still resolves, so each move replaces one preview element
        // instead of adding another.
        var directShape = GetDirectShape();
        _sketchedDirectShapeId = directShape.Id;
        AddCurvesToDirectShape(directShape, curvesWithStyle);
        // Kept so a later toggle can redraw without new input.
        _firstPoint = firstPoint;
        _secondPoint = secondPoint;
        _selectedPoint3D = selectedPointStableRef;
        _start = secondPoint.GetCoord();
        ServiceLocator.Current().DrawOrientationFormMessage(_lineMinMaxAngle);
    }

    private Extremum EnumTrueValue(Extremum value) {
        return value.Equals(Extremum.Min) ? Extremum.Max : Extremum.Min;
    }

    private IList<Curve> GetCurvesWithStyle(IList<Curve> curvesWithoutStyle) {
        var selectedLine =
            curvesWithoutStyle
                .Select(SetUpDirectShape)
                .ToList();

        _interfaceManager.SetLineStyle(selectedLine, InnerLineStyle.Sketch);

        return selectedLine;
    }

    private void AddCurvesToDirectShape(DirectShape directShape, IList<Curve> curvesWithStyle) {
        directShape.SetShape(curvesWithStyle
          .Cast<GeometryObject>()
          .ToList());
    }

    private DirectShape GetDirectShape() {
        return HasSameId() ? UpdateDirectShape() : CreateDirectShape();
    }

    private DirectShape CreateDirectShape() {
        return DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_Topography));
    }

    /// <summary>
    /// The id must be set and must resolve to a valid element; if the shape was deleted, the id no
    /// longer resolves and the next draw creates a new shape.
    /// </summary>
    private bool HasSameId() {
        return !_sketchedDirectShapeId.Equals(ElementId.InvalidElementId)
               && _doc.GetElement(_sketchedDirectShapeId) != null
               && _doc.GetElement(_sketchedDirectShapeId).IsValidObject;
    }

    private DirectShape UpdateDirectShape() {
        return _doc.GetElement(_sketchedDirectShapeId) as DirectShape;
    }

    private IList<Curve> GetCurves(IList<XYZ> xyz) {
        var lines = new List<Curve>();

        // n sampled points give up to n-1 segments, and fewer than two points give an empty list.
        // A pair whose line cannot be created, such as two coincident points, is skipped and the
        // other segments still draw.
        for (var i = 0; i < xyz.Count - 1; i++) {
            try {
                lines.Add(Line.CreateBound(xyz[i], xyz[i + 1]));
            } catch {
                // ignored
            }
        }

        return lines;
    }

    private IList<XYZ> GetPoint(ITopoPoint firstPoint, ITopoPoint secondPoint,
                                         IList<ITopoPoint> selectedPointStableRef,
                                         Extremum lineMinMaxAngle) {
        return _edgeSampler.SampleEdge(firstPoint, secondPoint, selectedPointStableRef, lineMinMaxAngle);
    }

    public void ManageTopo() {
        _start = null;
        if (HasSameId()) {
            _doc.Delete(_sketchedDirectShapeId);
        }
    }

    public void ChangeLinesSketcherApplyMethodName() {
        // Does nothing when no preview exists, so there is always a stored set of points to
        // redraw.
        if (!HasSameId()) return;

        _lineMinMaxAngle = EnumTrueValue(_lineMinMaxAngle);
        DrawLine(_firstPoint, _secondPoint, _selectedPoint3D);
    }

    private Curve SetUpDirectShape(Curve curve) {
        return curve.CreateTransformed(_transform);
    }
}
