/*
 * Represents one topography point as a marker element in a Revit document, tracked by the id of a
 * DirectShape and by an R-tree rectangle around its location for spatial lookup. Element
 * operations first check that the id still names a live element; otherwise they do nothing or
 * return an invalid id. Moving by an offset snaps to the nearest matching topography point when
 * the surface is valid, then refreshes the rectangle and the shape. Moving by a transform and
 * copying create new markers instead.
 */
using Autodesk.Revit.DB;

using System;
using System.Collections.Generic;
using System.Linq;

using RTree;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class TopoPointMarker : ITopoPoint
{
    readonly Autodesk.Revit.DB.Point _basePoint = null;
    Document _doc = null;

    bool _isHighlighted = false;
    /// <summary>
    /// Id of the DirectShape that shows the point; until it names a live element, ValidateElementId
    /// is false and element operations return early.
    /// </summary>
    ElementId _dsElementId = null;

    RTree.Rectangle _boundingBox = null;
    Autodesk.Revit.DB.XYZ location;

    private ElementId _topographyCategoryId = new ElementId(BuiltInCategory.OST_Topography);

    public TopoPointMarker(Document doc, Autodesk.Revit.DB.XYZ location)
    {
        _doc = doc;
        _basePoint = GetBasePoint(location);

        _isHighlighted = false;
        Location = location;
        BoundingBox = GetBoundingBox();

        PlacePointSymbol();
    }

    public bool IsHighlighted
    {
        // A deleted or missing element reads as not highlighted, even while the flag is still set.
        get { return _isHighlighted && ValidateElementId(); }
    }
    public RTree.Rectangle BoundingBox
    {
        get { return _boundingBox; }
        private set { _boundingBox = value; }
    }
    public Autodesk.Revit.DB.XYZ Location
    {
        get
        {
            return location;
        }
        private set
        {
            location = value;
        }
    }

    public void MoveTo(Autodesk.Revit.DB.Architecture.TopographySurface topo, XYZ offset)
    {
        var newLocation = UpdateShapeLocation(topo, offset);
        // If no topography point matches near the target, the marker, its rectangle and its shape
        // stay unchanged.
        if(newLocation == null) { return; }
        Location = newLocation;

        BoundingBox = GetBoundingBox();
        UpdateSymbol();
    }
    private XYZ UpdateShapeLocation(Autodesk.Revit.DB.Architecture.TopographySurface topo, XYZ offset)
    {
        var tempLocation = Location + offset;
        // An invalid topography means no snapping, and the raw offset position is used.
        if (!ValidateElement(topo))
        {
            return tempLocation;
        }


        var boundingBox = ServiceLocator.GetBoundingBoxFactory().GetOutline(new List<XYZ> { tempLocation });

        // Among topography points inside an outline around the target that pass PointsAreSimilar,
        // the one closest to the target wins; if none pass, the result is null.
        var result = topo.FindPoints(boundingBox)
            .Where(point => PointsAreSimilar(point, tempLocation))
            .OrderBy(point => point.DistanceTo(tempLocation)).FirstOrDefault();
        return result;
    }
    public void Remove()
    {
        if (!ValidateElementId())
        {
            return;
        }
        _doc.Delete(_dsElementId);
    }
    public Autodesk.Revit.DB.Element GetElement()
    {
        return _doc.GetElement(_dsElementId);
    }
    public ITopoPoint MoveTo(Transform transform)
    {
        var newLocation = transform.OfPoint(Location);

        // Leaves this marker as it is and returns a new one, which places its own symbol in its
        // constructor.
        return new TopoPointMarker(_doc, newLocation);
    }
    public ITopoPoint Copy()
    {
        return new TopoPointMarker(_doc, Location);
    }
    public void Validate()
    {
        PlacePointSymbol();
    }
    public ElementId GetElementId()
    {
        if (!ValidateElementId())
        {
            // Callers get InvalidElementId rather than a stale or null id.
            return ElementId.InvalidElementId;
        }

        return _dsElementId;
    }

    /// <summary>
    /// Replaces the DirectShape geometry with a single point at Location; an element of another
    /// type is left as it is.
    /// </summary>
    void UpdateSymbol()
    {
        if (!ValidateElementId())
        {
            return;
        }
        (_doc.GetElement(_dsElementId) as DirectShape)?.SetShape(new List<GeometryObject> { Autodesk.Revit.DB.Point.Create(Location) });
    }
    RTree.Rectangle GetBoundingBox()
    {
        return ServiceLocator.GetBoundingBoxFactory().GetRectangle(new List<XYZ> { Location });
    }
    private Autodesk.Revit.DB.Point GetBasePoint(XYZ location)
    {
        return Autodesk.Revit.DB.Point.Create(location);
    }
    public void HighlightSymbol()
    {
        if (!ValidateElementId()) { return; }
        ServiceLocator.GetHighlightManager().SetTopoPointsHighlightingSettings(_dsElementId);
        _isHighlighted = true;
    }
    public void ClearPoint()
    {
        // The flag is cleared even when the element is gone, so IsHighlighted cannot stay true.
        _isHighlighted = false;
        if (!ValidateElementId()) { return; }
        ServiceLocator.GetHighlightManager().ClearHighlightSettings(_dsElementId);
    }
    bool ValidateElementId()
    {
        if (_dsElementId != null && _dsElementId != ElementId.InvalidElementId)
        {
            // A null result from GetElement counts as invalid.
            return _doc.GetElement(_dsElementId)?.IsValidObject ?? false;
        }

        return false;
    }
    bool ValidateElement(Autodesk.Revit.DB.Element element)
    {
        return element != null && element.IsValidObject && !element.Id.Equals(ElementId.InvalidElementId);
    }
}
