/*
 * Holds one topography point as an editable profile item. It keeps a position, a bounding
 * rectangle computed from that position by the spatial helper, and a Revit element id that is set
 * only through SetElementId. Delete, highlighting and shape updates first check IsValid, which
 * needs a set, non-invalid id whose element still exists as a valid object. Moving offsets the
 * position, projects it onto a surface when the surface allows, then refreshes the bounds and the
 * DirectShape geometry. Copies are new items at the same or a transformed location, with no
 * element id.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RTree;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SurveyPointItem : IProfilePoint, IEditCommand
{
    private readonly Autodesk.Revit.DB.Point point;
    private Document document;
    private ElementId elementId;
    private bool isHighlighted = false;
    private Rectangle bounds;
    private Autodesk.Revit.DB.XYZ position;
    private readonly Autodesk.Revit.DB.Reference reference;

    /// <summary>
    /// The element id is still unset here, so the Highlight call returns without effect;
    /// highlighting works only once Highlight is called after SetElementId.
    /// </summary>
    public SurveyPointItem(Document document, Autodesk.Revit.DB.XYZ location, bool highlight = true)
    {
        this.document = document;
        point = CreatePoint(location);
        isHighlighted = false;
        SetPosition(location);
        SetBounds(ComputeBounds());
        if (highlight)
        {
            Highlight();
        }
    }

    public void Redo() { }

    public bool IsHighlighted
    {
        // Reports false once the backing element is gone, even if the flag is still set.
        get { return isHighlighted && IsValid(); }
    }

    public Rectangle Bounds
    {
        get { return bounds; }
    }

    private void SetBounds(Rectangle value)
    {
        bounds = value;
    }

    public GraphicKind Kind
    {
        get { return GraphicKind.DirectShape; }
    }

    public Autodesk.Revit.DB.XYZ Position
    {
        get { return position; }
    }

    private void SetPosition(Autodesk.Revit.DB.XYZ value)
    {
        position = value;
    }

    /// <summary>
    /// Example: position (1, 2, 3) with offset (0, 0, 1) targets (1, 2, 4), which is replaced by
    /// its projection when the surface can project. A null projection leaves the point unmoved.
    /// </summary>
    public void Move(ITopographyElement surface, Autodesk.Revit.DB.XYZ offset)
    {
        var target = ComputeMovedPosition(surface, offset);
        if (target is null) return;
        SetPosition(target);
        SetBounds(ComputeBounds());
        UpdateShape();
    }

    private Autodesk.Revit.DB.XYZ ComputeMovedPosition(ITopographyElement surface, Autodesk.Revit.DB.XYZ offset)
    {
        var target = Position + offset;
        if (ShouldProject(surface)) return surface.ProjectPoint(target);
        return target;
    }

    public void Delete()
    {
        if (!IsValid()) return;
        document.Delete(elementId);
    }

    public Element GetElement()
    {
        return document.GetElement(elementId);
    }

    /// <summary>
    /// Copies carry no element id, so they are not valid until one is assigned.
    /// </summary>
    public IProfilePoint CopyTransformed(Autodesk.Revit.DB.Transform transform)
    {
        var location = transform.OfPoint(Position);
        return new SurveyPointItem(document, location);
    }

    public IProfilePoint Copy()
    {
        return new SurveyPointItem(document, Position);
    }

    public ElementId GetElementId()
    {
        if (!IsValid()) return ElementId.InvalidElementId;

        return elementId;
    }

    public void Undo()
    {
    }

    public IList<IProfilePoint> GetItems()
    {
        return new List<IProfilePoint>() { this };
    }

    public Reference Reference
    {
        get { return reference; }
    }

    public void Commit() { }

    public global::Controls.SelectedElementKind Type => global::Controls.SelectedElementKind.Point;

    public void SetElementId(ElementId value)
    {
        elementId = value;
    }

    /// <summary>
    /// Replaces the shape with a single point at the current position. It does nothing if the
    /// element is gone or is not a DirectShape.
    /// </summary>
    private void UpdateShape()
    {
        if (!IsValid()) return;
        var shape = document.GetElement(elementId) as DirectShape;
        shape?.SetShape(new List<GeometryObject>() { Autodesk.Revit.DB.Point.Create(Position) });
    }

    private Rectangle ComputeBounds()
    {
        return ServiceContainer.GetSpatialHelper().GetBounds(new List<Autodesk.Revit.DB.XYZ>() { Position });
    }

    private Autodesk.Revit.DB.Point CreatePoint(Autodesk.Revit.DB.XYZ location)
    {
        return Autodesk.Revit.DB.Point.Create(location);
    }

    public void Highlight()
    {
        if (!IsValid()) return;
        ServiceContainer.GetHighlighter().SetTopoPointsHighlightingSettings(elementId);
        isHighlighted = true;
    }

    /// <summary>
    /// The flag is cleared before the validity check, so the item stops counting as highlighted
    /// even when its element is already gone.
    /// </summary>
    public void Execute()
    {
        isHighlighted = false;
        if (!IsValid()) return;
        ServiceContainer.GetHighlighter().ClearHighlightSettings(elementId);
    }

    public double? GetElevation()
    {
        return Position.Z;
    }

    public bool IsValid()
    {
        if (elementId is not null && !elementId.Equals(ElementId.InvalidElementId))
        {
            return document.GetElement(elementId)?.IsValidObject ?? false;
        }
        return false;
    }

    public void Normalize() { }

    /// <summary>
    /// A null surface, or one that cannot project, leaves the offset position as it is.
    /// </summary>
    private bool ShouldProject(ITopographyElement surface)
    {
        if (surface is null) return false;
        return surface.CanProject();
    }
}
