/*
 * Turns a picked reference, which may point into a linked model, into curves and shows them as a
 * temporary highlight shape managed as an edit command. Highlight creates or reuses the shape from
 * the curves field, registers it with the shared highlight store and settings, and lifts it 0.01
 * along Z. It then collects and highlights the profile points and marks the command active.
 * Execute deletes the shape, writes the stored profile points back and clears the flag; Redo
 * repeats Execute, Undo rebuilds the shape, and Commit rewrites and recollects the points.
 * highlightElementId and profilePoints carry state between these calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class LinkedGeometryHighlighter : IEditCommand
{
    private IList<Curve> curves;

    private ElementId highlightElementId;

    private Document document;

    private IList<IProfilePoint> profilePoints;

    private readonly ICurveWriter curveWriter;

    private bool isActive;

    private readonly Reference reference;

    /// <summary>
    /// A curve becomes a one-item list, a polyline becomes its segments, and any other geometry
    /// becomes an empty list.
    /// </summary>
    private IList<Curve> ToCurves(GeometryObject geometryObject)
    {
        var curve = geometryObject as Curve;
        if (curve != null)
        {
            return new List<Curve> { curve };
        }

        var polyLine = geometryObject as PolyLine;
        if (polyLine != null)
        {
            return ToCurves(polyLine);
        }

        return new List<Curve>();
    }

    /// <summary>
    /// Makes one bound line per consecutive coordinate pair, skipping pairs closer than the
    /// tolerance; four coordinates give at most three lines.
    /// </summary>
    private IList<Curve> ToCurves(PolyLine polyLine)
    {
        const double minSegmentLength = 0.0032808398950131233;
        var list = new List<Curve>();
        var coordinates = polyLine.GetCoordinates();
        for (var i = 0; i < coordinates.Count - 1; i++)
        {
            var start = coordinates[i];
            var end = coordinates[i + 1];
            if (!(start.DistanceTo(end) < minSegmentLength))
            {
                list.Add(Line.CreateBound(start, end));
            }
        }

        return list;
    }

    /// <summary>
    /// A reference with no linked element id is used as is; otherwise CreateReferenceInLink
    /// converts it so it resolves against the element from the linked document.
    /// </summary>
    private GeometryObject GetGeometryObject(Element element)
    {
        var geometryReference = Reference.Equals(this.reference.LinkedElementId, ElementId.InvalidElementId)
            ? this.reference
            : this.reference.CreateReferenceInLink();
        return element.GetGeometryObjectFromReference(geometryReference);
    }

    /// <summary>
    /// For a reference into a link, the host document returns the link instance, so the actual
    /// element is fetched from the link document by LinkedElementId.
    /// </summary>
    private Element GetReferencedElement()
    {
        var element = document.GetElement(this.reference);
        var revitLinkInstance = element as RevitLinkInstance;
        if (revitLinkInstance == null)
        {
            return element;
        }

        var linkDocument = revitLinkInstance.GetLinkDocument();
        return linkDocument.GetElement(this.reference.LinkedElementId);
    }

    /// <summary>
    /// Edges are replaced by their curve, so later steps see only curves, polylines or other
    /// objects.
    /// </summary>
    private GeometryObject EdgeToCurve(GeometryObject geometryObject)
    {
        var edge = geometryObject as Edge;
        if (edge != null)
        {
            return edge.AsCurve();
        }

        return geometryObject;
    }

    private GeometryObject TransformGeometry(GeometryObject geometryObject, Transform transform)
    {
        var polyLine = geometryObject as PolyLine;
        if (polyLine != null)
        {
            return polyLine.GetTransformed(transform);
        }

        var curve = geometryObject as Curve;
        if (curve != null)
        {
            return curve.CreateTransformed(transform);
        }

        return geometryObject;
    }

    /// <summary>
    /// Combines the link instance's transform with the element's own placement. Under Revit's
    /// composition order the element transform is applied first and the link's second, and a plain
    /// host element gives identity times identity.
    /// </summary>
    private Transform GetTotalTransform()
    {
        var linkAdjustmentTotalTransform = this.GetLinkTransform();
        var element = document.GetElement(this.reference);
        var elementLocationOffsetTransform = this.GetElementTransform(element);
        return linkAdjustmentTotalTransform * elementLocationOffsetTransform;
    }

    private Transform GetElementTransform(Element element)
    {
        if (element is ImportInstance importInstance)
        {
            return importInstance.GetTotalTransform();
        }

        if (element is RevitLinkInstance revitLinkInstance)
        {
            // For a link, the linked element decides: an import instance inside the link returns
            // its own transform, and any other element returns identity.
            var linkedElement = revitLinkInstance.GetLinkDocument().GetElement(reference.LinkedElementId);
            return GetElementTransform(linkedElement);
        }

        return Transform.Identity;
    }

    private Transform GetLinkTransform()
    {
        var element = (this.document.GetElement(reference) as RevitLinkInstance);
        return element == null ? Transform.Identity : element.GetTotalTransform();
    }

    public void Highlight()
    {
        this.highlightElementId = this.GetOrCreateHighlightElement();
        // When no shape is available, the method stops before touching the store, the settings or
        // the profile points.
        if (Equals(this.highlightElementId, ElementId.InvalidElementId))
        {
            return;
        }

        ServiceContainer.GetHighlightedElementStore().Set(ServiceContainer.GetActiveUIDocument().Document.GetElement(this.highlightElementId));
        ServiceContainer.GetHighlightSettingsManager().SetHighlightingSettings(this.highlightElementId);
        var vector = XYZ.BasisZ * 0.01;
        ElementTransformUtils.MoveElement(ServiceContainer.GetActiveUIDocument().Document, this.highlightElementId, vector);
        // Profile points are collected afresh here, replacing any earlier list, and each is then
        // highlighted.
        this.profilePoints = this.CollectProfilePoints();
        this.HighlightProfilePoints();
        this.SetActive(true);
    }

    private void HighlightProfilePoints()
    {
        // Each point is highlighted through its IEditCommand interface, and the enumerator is
        // disposed even if a highlight throws.
        var enumerator = this.profilePoints.GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                var current = enumerator.Current;
                ((IEditCommand)current).Highlight();
            }
        }
        finally
        {
            ((IDisposable)enumerator)?.Dispose();
        }
    }

    private void WriteProfilePoints(List<IProfilePoint> points)
    {
        this.curveWriter.WriteProfilePoints(this.document, points);
    }

    private ElementId GetOrCreateHighlightElement()
    {
        // A still-valid shape is reused; otherwise a new one is created from the curves field, and
        // callers check the result for InvalidElementId.
        return this.HighlightElementExists()
            ? this.highlightElementId
            : ServiceContainer.GetHighlightShapeFactory()
                .CreateShape(this.curves.Cast<GeometryObject>().ToList());
    }

    private bool HighlightElementExists()
    {
        // Returns false for the invalid id, for an id no longer found in the active document, and
        // for an element that is no longer valid.
        return !Equals(this.highlightElementId, ElementId.InvalidElementId)
               && (ServiceContainer.GetActiveUIDocument().Document.GetElement(this.highlightElementId)?.IsValidObject ?? false);
    }

    public global::Controls.SelectedElementKind Type => global::Controls.SelectedElementKind.GeometryHighlightElement;

    public void Execute()
    {
        // Without a live shape nothing is deleted or restored, so a second call to Execute has no
        // further effect.
        if (!this.HighlightElementExists())
        {
            return;
        }

        ServiceContainer.GetActiveUIDocument().Document.Delete(this.highlightElementId);
        this.RestoreProfilePoints();
        this.SetActive(false);
    }

    private void RestoreProfilePoints()
    {
        this.curveWriter.WriteProfilePoints(document, profilePoints);
    }

    public double? GetElevationOffset()
    {
        // Always returns a zero offset, never null.
        return 0.0;
    }

    public ElementId GetHighlightElementId()
    {
        return this.highlightElementId;
    }

    public void Redo()
    {
        this.Execute();
    }

    public bool IsActive => this.isActive;

    private void SetActive(bool active)
    {
        this.isActive = active;
    }

    public Reference SelectedReference => this.reference;

    public void Undo()
    {
        // Recreates or reuses the shape and applies the pre-highlight overrides instead of the
        // highlighting settings used by Highlight; the profile points and the active flag are left
        // unchanged.
        this.highlightElementId = this.GetOrCreateHighlightElement();
        if (Equals(this.highlightElementId, ElementId.InvalidElementId))
        {
            return;
        }

        ServiceContainer.GetHighlightSettingsManager().SetPreHighlightOverrides(this.highlightElementId);
        ServiceContainer.GetHighlightedElementStore().Set(ServiceContainer.GetActiveUIDocument().Document.GetElement(this.highlightElementId));
        var vector = XYZ.BasisZ * 0.01;
        ElementTransformUtils.MoveElement(ServiceContainer.GetActiveUIDocument().Document, this.highlightElementId, vector);
    }

    public void Commit()
    {
        // Writes the current profile points back through the curve writer, then replaces the
        // stored list with a fresh collection.
        this.RestoreProfilePoints();
        this.profilePoints = this.CollectProfilePoints();
    }

    public IList<IProfilePoint> GetProfilePoints()
    {
        return this.profilePoints;
    }
}
