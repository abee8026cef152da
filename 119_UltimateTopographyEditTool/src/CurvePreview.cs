/*
 * Shows a Revit curve as a temporary preview. Highlight restyles the curve, builds a direct shape
 * from it, hands that element to the messenger, and then places profile-point markers at the
 * stored points, lifted by a vertical offset. Markers are rebuilt whenever the offset changes, and
 * TakeMarkers or ExtractMarkers hand them off, leaving an empty list behind.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class CurvePreview
{
    private readonly Document _doc;
    private bool _isHighlighted;
    private readonly Curve _curve;
    private ElementId _previewElementId;
    private readonly IList<XYZ> _points;
    private IList<IProfilePoint> _markers;
    private readonly IPointFactory _pointFactory;

    public bool IsHighlighted() => _isHighlighted;
    void SetHighlighted(bool value) => _isHighlighted = value;

    public Curve GetCurve() => _curve;

    public double DistanceTo(XYZ p) => GetCurve().Distance(p);

    public CurvePreview CreateTransformed2(Transform t)
    {
        Curve transformedCurve = GetCurve().CreateTransformed(t);
        return new CurvePreview(transformedCurve);
    }

    public void Highlight(double offset)
    {
        ServiceContainer.GetHighlighter().SetLineStyle(GetCurve(), InnerLineStyle.Highlight);

        _previewElementId = ServiceContainer.GetWrapper()
            .createDataDirectShape(new List<GeometryObject> { GetCurve() });

        ServiceContainer.GetMessenger().CreatePreviewElement(_doc.GetElement(_previewElementId));
        SetMarkerOffset(offset);
        // The curve counts as highlighted only if the new direct shape id is valid and still
        // resolves to a live element in the document.
        SetHighlighted(IsValidPreviewElement());
    }

    void RefreshPreview()
    {
        // Each marker is treated as an IEditCommand so that it can redraw its own preview element.
        foreach (IEditCommand marker in _markers)
            marker.UpdatePreviewElement();
    }

    public void SetMarkerOffset(double offset)
    {
        // The old markers are replaced, not moved: fresh ones are built from the unshifted stored
        // points each time, so offsets never add up.
        _markers = CreateShiftedMarkers(offset);
        RefreshPreview();
    }

    IList<IProfilePoint> CreateShiftedMarkers(double offset)
    {
        // This is a pure vertical shift: an offset of 2.5 turns (1, 2, 3) into (1, 2, 5.5).
        Transform transform = Transform.CreateTranslation(XYZ.BasisZ * offset);
        return _points.Select(transform.OfPoint).Select(CreateMarker).ToList();
    }

    public List<IProfilePoint> TakeMarkers()
    {
        List<IProfilePoint> markers = _markers.ToList();
        // The caller now owns the returned markers, and later calls to GetMarkers or
        // RefreshPreview see an empty list.
        _markers = new List<IProfilePoint>();
        return markers;
    }

    IList<XYZ> GetTessellatedPoints(Curve curve)
    {
        if (curve is Line line)
        {
            return GetTessellatedPoints(line);
        }

        return curve.Tessellate();
    }

    IList<XYZ> GetTessellatedPoints(Line line)
    {
        if (line.Length < 5.74712643678161)
        {
            return line.Tessellate();
        }

        // The parameters 0, 0.1, …, 0.9 are normalized, giving ten evenly spaced points from the
        // start; the end point added next makes eleven.
        List<XYZ> pointsOnLine = Enumerable.Range(0, 10).Select(x => line.Evaluate(x / (double)10, true))
            .ToList();
        pointsOnLine.Add(line.GetEndPoint(1));
        return pointsOnLine;
    }

    public IList<IProfilePoint> ExtractMarkers()
    {
        SetHighlighted(false);
        return TakeMarkers();
    }

    public ElementId GetElementId() => _previewElementId;

    bool IsValidPreviewElement()
    {
        // Evaluation short-circuits, so GetElement is never asked for the invalid id.
        return _previewElementId.Equals(ElementId.InvalidElementId) is false &&
               _doc.GetElement(_previewElementId) != null &&
               _doc.GetElement(_previewElementId).IsValidObject;
    }

    public IList<IProfilePoint> GetMarkers() => _markers;

    IProfilePoint CreateMarker(XYZ p)
    {
        return _pointFactory.CreatePoint(_doc, p, true);
    }
}
