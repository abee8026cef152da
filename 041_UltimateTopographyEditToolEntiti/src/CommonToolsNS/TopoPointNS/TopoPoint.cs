/*
 * Represents a single topography point in the Revit document as a DirectShape element whose id is
 * kept in _dirShapeId. The constructor stores the coordinate and builds a bounding rectangle from
 * it. Unless told not to, it also creates the DirectShape through the IoC container and records it
 * in MarkStorage. ResetPointInTopo moves the point, snaps it onto a valid topo element, rewrites
 * the shape geometry and rebuilds the rectangle. Delete, highlighting, halftone and id lookups go
 * through IsRepresentationValid, so they become no-ops or return InvalidElementId once the element
 * is gone.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.IoC;
using Point = Autodesk.Revit.DB.Point;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

internal class TopoPoint : ITopoPoint, IHighlightElement
{
    /// <summary>
    /// Geometry point built once from the constructor's coordinate and handed to the DirectShape
    /// creator.
    /// </summary>
    private readonly Point _geomPoint;
    private Document _doc;
    /// <summary>
    /// Id of the DirectShape that shows this point; null or InvalidElementId means there is no
    /// representation.
    /// </summary>
    private ElementId _dirShapeId;

    private bool _isHighlighted;

    public TopoPoint(Document doc, XYZ point, bool createDirShape = true)
    {
        _doc = doc;
        XYZPoint = point;
        // Must run after XYZPoint is set, because CreateRectangle reads it.
        Rectangle = CreateRectangle();
        _geomPoint = GetGeomPoint(point);
        // With createDirShape false, _dirShapeId stays unset, so every document operation is
        // skipped until SetDirShapeId supplies an id.
        if (createDirShape) CreateDirShape();
    }

    public void RemovePreHighlight()
    {
    }


    /// <summary>
    /// The flag alone is not enough: once the DirectShape is deleted, the point reports itself as
    /// not highlighted.
    /// </summary>
    public bool IsHighlighted => _isHighlighted && IsRepresentationValid();
    public Rectangle Rectangle { get; private set; }
    public TopoPointType TopoPointType => TopoPointType.Direct;
    public XYZ XYZPoint { get; private set; }

    /// <summary>
    /// Example: a point at (1,2,3) moved by (0,0,1) becomes (1,2,4), then is snapped to the topo's
    /// closest point if the topo is valid.
    /// </summary>
    public void ResetPointInTopo(ITopoElement topo, XYZ addedVector)
    {
        var newPoint = GetNewPoint(topo, addedVector);
        // A null result leaves the coordinate, the shape and the rectangle unchanged.
        if (newPoint is null) return;

        XYZPoint = newPoint;
        ResetPointInDirectShape();

        // Rebuilt last so the spatial rectangle matches the new coordinate.
        Rectangle = CreateRectangle();
    }

    private XYZ GetNewPoint(ITopoElement topo, XYZ addedVector)
    {
        var newPoint = XYZPoint + addedVector;
        // Snapping happens only for a non-null topo whose IsElemValid passes; otherwise the raw
        // sum is used.
        if (IsTopoElemValid(topo)) return topo.GetClosestPoint(newPoint);

        return newPoint;
    }

    public void Delete()
    {
        // Deletes directly on _doc, so the caller must already have an open transaction.
        if (!IsRepresentationValid()) return;

        _doc.Delete(_dirShapeId);
    }

    public void SetHalftone()
    {
        // May be InvalidElementId when the representation is gone; it is passed on as is.
        var id = GetMainElemId();

        var intManager = IoCContainer.ResolveMain<IInterfaceManager>();
        intManager.SetHalftone(id);
    }

    public Element? GetElement()
    {
        return _doc.GetElement(_dirShapeId);
    }

    public ITopoPoint CreateTransformed(Transform transform)
    {
        var newPoint = transform.OfPoint(XYZPoint);
        // The transformed copy gets its own new DirectShape; this point is left untouched.
        return new TopoPoint(_doc, newPoint, true);
    }

    public ITopoPoint Clone()
    {
        // createDirShape defaults to true, so the clone also creates a separate DirectShape.
        return new TopoPoint(_doc, XYZPoint);
    }

    public ElementId GetMainElemId()
    {
        if (IsRepresentationValid()) return _dirShapeId;

        return ElementId.InvalidElementId;
    }


    public void PreHighlight()
    {
    }

    public IList<ITopoPoint> GetTopoPoints()
    {
        return new List<ITopoPoint> { this };
    }

    public Reference Reference { get; }

    public void RecalculatePoints()
    {
    }

    public TopoHighlightedElementType Type => TopoHighlightedElementType.TopoPoint;


    /// <summary>
    /// Only replaces the stored id; no element is created or deleted.
    /// </summary>
    public void SetDirShapeId(ElementId elemId)
    {
        _dirShapeId = elemId;
    }

    private void ResetPointInDirectShape()
    {
        if (!IsRepresentationValid()) return;

        // An element of any other type keeps its geometry.
        if (_doc.GetElement(_dirShapeId) is not DirectShape ds) return;

        // Replaces the whole shape with a single point at the current coordinate.
        ds.SetShape(new List<GeometryObject> { Point.Create(XYZPoint) });
    }


    private Rectangle CreateRectangle()
    {
        var rectangleCreator = IoCContainer.RectangleCreator;

        return rectangleCreator.CreateRectangleFromPoints(new List<XYZ>() { XYZPoint });
    }

    private Point GetGeomPoint(XYZ point)
    {
        return Point.Create(point);
    }

    private void CreateDirShape()
    {
        // Creates the shape, clears its halftone, then records the element in MarkStorage.
        _dirShapeId = IoCContainer.DirectShapeCreator.CreateTopoPoint(_geomPoint);
        IoCContainer.ResolveMain<IInterfaceManager>().RemoveHalfTone(_dirShapeId);
        IoCContainer.MarkStorage.Set(_doc.GetElement(_dirShapeId));
    }


    public void Highlight()
    {
        if (!IsRepresentationValid()) return;

        // The flag is set only when a valid element received the highlight settings.
        IoCContainer.InterfaceManager.SetTopoPointsHighlightingSettings(_dirShapeId);
        _isHighlighted = true;
    }

    public void Unhighlight()
    {
        // Cleared before the validity check, so a deleted point also ends up unhighlighted.
        _isHighlighted = false;
        if (!IsRepresentationValid()) return;

        IoCContainer.InterfaceManager.ClearHighlightSettings(_dirShapeId);

        // Both branches act only when MarkStorage is empty: outside a transaction only the
        // halftone is removed, and inside one a hidden DirectShape is unhidden.
        if (!_doc.IsModifiable)
        {
            if (IoCContainer.MarkStorage.GetCount() == 0)
                IoCContainer.InterfaceManager.RemoveHalfTone(_dirShapeId);
        }
        else
        {
            if (IoCContainer.MarkStorage.GetCount() == 0)
                if (_doc.GetElement(_dirShapeId) is DirectShape)
                    if (IoCContainer.InterfaceManager.IsHidden(_dirShapeId))
                        IoCContainer.InterfaceManager.Unhide(_dirShapeId);
        }
    }

    public double? GetElevation()
    {
        return XYZPoint.Z;
    }

    public bool IsRepresentationValid()
    {
        // Null and InvalidElementId are rejected before the lookup; GetElement returns null for
        // ids that no longer exist.
        if (!(_dirShapeId == null))
            if (!_dirShapeId.Equals(ElementId.InvalidElementId))
            {
                var pointElem = _doc.GetElement(_dirShapeId);
                return pointElem?.IsValidObject ?? false;
            }

        return false;
    }

    public void Update()
    {
    }

    private bool IsTopoElemValid(ITopoElement? elem)
    {
        // A null topo counts as invalid, so GetNewPoint falls back to the unsnapped coordinate.
        var res = elem is not null;
        if (!res) return false;

        return elem.IsElemValid();
    }
}
