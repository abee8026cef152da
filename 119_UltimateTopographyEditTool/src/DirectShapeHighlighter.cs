/*
 * Wraps one DirectShape element as an editable command. Highlight finds the element, selects and
 * highlights it, lifts it slightly and builds profile points from a curve. Commit writes those
 * points back and rebuilds them, and Execute deletes the element and then writes the points. The
 * id cached in elementId is reused while it still resolves in the active document; otherwise it is
 * looked up again from geometryObjects. The points list is shared by WritePoints and
 * HighlightPoints and is null until Highlight or Commit fills it.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class DirectShapeHighlighter : IEditCommand
{
    private IList<GeometryObject> geometryObjects;
    private ElementId elementId;
    private Document document;
    private readonly Curve curve;
    private IList<IProfilePoint> points;
    private readonly ICurveWriter curveWriter;

    /// <summary>
    /// Returns the link instance's total transform when SelectedReference points at a
    /// RevitLinkInstance, and Transform.Identity for any other element.
    /// </summary>
    private Transform GetLinkTransform()
    {
        var revitLinkInstance = document.GetElement(SelectedReference) as RevitLinkInstance;
        if (revitLinkInstance == null)
            return Transform.Identity;
        return revitLinkInstance.GetTotalTransform();
    }

    /// <summary>
    /// For a reference into a linked model, the element is read from the link document by
    /// LinkedElementId; otherwise the host element itself is returned.
    /// </summary>
    private Element GetTargetElement()
    {
        var element = document.GetElement(SelectedReference);
        var revitLinkInstance = element as RevitLinkInstance;
        if (revitLinkInstance == null)
            return element;
        return revitLinkInstance.GetLinkDocument().GetElement(SelectedReference.LinkedElementId);
    }

    /// <summary>
    /// Meshes are split into geometry objects by the mesh converter; anything else comes back as a
    /// one-item list.
    /// </summary>
    private IEnumerable<GeometryObject> ExpandGeometry(GeometryObject geometryObject)
    {
        if (geometryObject is Mesh mesh)
            return ServiceContainer.GetMeshConverter().ToGeometryObjects(mesh);
        return new List<GeometryObject>
        {
            geometryObject
        };
    }

    public void Highlight()
    {
        elementId = FindElementId();
        if (elementId.Equals(ElementId.InvalidElementId))
            return;
        ServiceContainer.GetSelectionHolder().Set(document.GetElement(elementId));
        ServiceContainer.GetHighlighter().SetHighlightingSettings(elementId);
        // Lifts the element 0.1 feet (Revit internal units) along Z in the active document.
        ElementTransformUtils.MoveElement(ServiceContainer.GetActiveUIDocument().Document, elementId, XYZ.BasisZ * 0.1);
        SetHighlighted(true);
        points = LoadPoints();
    }

    /// <summary>
    /// The cached id is kept while IsElementValid holds; only a stale or invalid id triggers a new
    /// search by geometry.
    /// </summary>
    private ElementId FindElementId()
    {
        if (!IsElementValid())
            return ServiceContainer.GetElementFinder().FindElementId(geometryObjects);
        return elementId;
    }

    private bool IsElementValid()
    {
        if (!elementId.Equals(ElementId.InvalidElementId))
            return ServiceContainer.GetActiveUIDocument().Document.GetElement(elementId)?.IsValidObject ?? false;
        return false;
    }

    public global::Controls.SelectedElementKind Type
    {
        get
        {
            return global::Controls.SelectedElementKind.DirshapeElement;
        }
    }

    /// <summary>
    /// When the element is already gone, nothing happens: the points are not written and
    /// IsHighlighted keeps its value.
    /// </summary>
    public void Execute()
    {
        if (!IsElementValid())
            return;
        ServiceContainer.GetActiveUIDocument().Document.Delete(elementId);
        WritePoints();
        SetHighlighted(false);
    }

    public double? GetOffset()
    {
        return new double?(0.0);
    }

    public ElementId GetElementId()
    {
        return elementId;
    }

    public void Redo()
    {
        Execute();
    }

    public bool IsHighlighted { get; private set; }

    private void SetHighlighted(bool value)
    {
        IsHighlighted = value;
    }

    public Reference SelectedReference { get; }

    /// <summary>
    /// Restores only the selection and the pre-highlight overrides; unlike Highlight, it does not
    /// move the element, reload the points or set IsHighlighted.
    /// </summary>
    public void Undo()
    {
        elementId = FindElementId();
        if (elementId.Equals(ElementId.InvalidElementId))
            return;
        ServiceContainer.GetSelectionHolder().Set(document.GetElement(elementId));
        ServiceContainer.GetHighlighter().SetPreHighlightOverrides(elementId);
    }

    public void Commit()
    {
        WritePoints();
        points = LoadPoints();
        HighlightPoints();
    }

    /// <summary>
    /// Each point is cast to IEditCommand, so every IProfilePoint in the list must also implement
    /// it or the cast throws.
    /// </summary>
    private void HighlightPoints()
    {
        foreach (IProfilePoint point in points)
        {
            ((IEditCommand)point).Highlight();
        }
    }

    public IList<IProfilePoint> GetPoints()
    {
        return points;
    }

    private IList<IProfilePoint> LoadPoints()
    {
        return ServiceContainer.GetProfilePointBuilder().BuildPoints(curve, ServiceContainer.GetSettings().GetPointSpacing());
    }

    private void WritePoints()
    {
        curveWriter.WriteProfilePoints(document, points);
    }
}
