/*
 * Represents one topography point as a Revit DirectShape that holds a single Point geometry,
 * together with its coordinates, an RTree rectangle for spatial lookup and a highlight flag. The
 * constructor can build the DirectShape through the IoC creators, register it in MarkStorage and
 * clear its halftone. Moving a point adds a vector, snaps the result onto a valid topo element and
 * then rewrites the shape and the rectangle. Almost every operation checks IsRepresentationValid
 * first, so a missing or deleted shape turns it into a no-op.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.IoC;
using Rectangle = RTree.Rectangle;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

internal class TopoPoint : ITopoPoint, IHighlightElement
{
    /// <summary>
    /// Set only when the constructor creates a shape; it is the geometry passed to the DirectShape
    /// creator.
    /// </summary>
    private readonly Point _geomPoint;
    private bool _isHighlighted;
    private Document _doc;
    /// <summary>
    /// Stays null until a shape is created or SetDirShapeId is called; null, InvalidElementId and a
    /// missing element all count as no representation.
    /// </summary>
    private ElementId _dirShapeId;

    public TopoPoint(Document doc, XYZ point, bool createDirShape = true)
    {
        _doc = doc;
        _isHighlighted = false;
        XYZPoint = point;
        // The rectangle is built before any shape exists, so it is set even when createDirShape is
        // false.
        Rectangle = CreateRectangle();

        if (createDirShape)
        {
            _geomPoint = GetGeomPoint(point);
            CreateDirShape();
        }
    }

    public IList<ITopoPoint> GetTopoPoints()
    {
        // A lone point reports itself as a one-item list, so callers can treat it like elements
        // that expose several points.
        return new List<ITopoPoint> { this };
    }

    public Rectangle Rectangle { get; private set; }

    public TopoPointType TopoPointType => TopoPointType.Direct;
    public XYZ XYZPoint { get; private set; }

    public void ResetPointInTopo(ITopoElement topo, XYZ addedVector)
    {
        var newPoint = GetNewPoint(topo, addedVector);
        // A null closest point from the topo element leaves the position, shape and rectangle
        // unchanged.
        if (newPoint == null) return;

        XYZPoint = newPoint;
        // XYZPoint must be updated first because the shape and the rectangle are both rebuilt from
        // it.
        ResetPointInDirectShape();
        Rectangle = CreateRectangle();
    }

    public void Delete()
    {
        if (!IsRepresentationValid()) return;
        // Document.Delete needs a modifiable document, so the caller must already have a
        // transaction open.
        _doc.Delete(_dirShapeId);
    }

    public void Unhighlight()
    {
        // The flag is cleared before the validity check, so the point stops reporting itself as
        // highlighted even when the shape is gone.
        _isHighlighted = false;
        if (!IsRepresentationValid()) return;

        IoCContainer.InterfaceManager.ClearHighlightSettings(_dirShapeId);
    }

    public void Highlight()
    {
        if (!IsRepresentationValid()) return;

        IoCContainer.InterfaceManager.SetTopoPointsHighlightingSettings(_dirShapeId);
        // The flag is set only after the settings are applied, so a point without a valid shape
        // never becomes highlighted.
        _isHighlighted = true;
    }

    public void SetHalftone()
    {
        IoCContainer.ResolveMain<IInterfaceManager>()
            .SetHalftone(GetMainElemId());
    }


    public Element GetElement()
    {
        return _doc.GetElement(_dirShapeId);
    }

    public ITopoPoint CreateTransformed(Transform transform)
    {
        var point = transform.OfPoint(XYZPoint);
        // The constructor's default creates a separate DirectShape for the copy and leaves this
        // point untouched.
        return new TopoPoint(_doc, point);
    }

    public ITopoPoint Clone()
    {
        return new TopoPoint(_doc, XYZPoint);
    }

    public ElementId GetMainElemId()
    {
        // Callers such as SetHalftone receive InvalidElementId once the shape is gone.
        if (!IsRepresentationValid()) return ElementId.InvalidElementId;
        return _dirShapeId;
    }

    public void PreHighlight()
    {
    }

    public void RemovePreHighlight()
    {
    }

    public bool IsHighlighted
    {
        get
        {
            // If the shape was deleted outside this class, the point reads as unhighlighted even
            // though the flag is still set.
            if (_isHighlighted) return IsRepresentationValid();
            return false;
        }
    }

    public Reference Reference { get; }

    public void RecalculatePoints()
    {
    }

    #region IHighlightElement

    public TopoHighlightedElementType Type => TopoHighlightedElementType.TopoPoint;

    #endregion

    #region TopoPoint

    public void SetDirShapeId(ElementId elemId)
    {
        // Lets a point built with createDirShape false attach itself to an existing element.
        _dirShapeId = elemId;
    }

    private void ResetPointInDirectShape()
    {
        if (!IsRepresentationValid()) return;

        var dirShape = _doc.GetElement(_dirShapeId) as DirectShape;
        if (dirShape == null) return;

        // The shape's whole geometry is replaced by one new Point at the current position.
        dirShape.SetShape(new List<GeometryObject> { Point.Create(XYZPoint) });
    }

    #endregion

    #region Private

    private Rectangle CreateRectangle()
    {
        return IoCContainer.RectangleCreator.CreateRectangleFromPoints(new List<XYZ>
        {
            XYZPoint
        });
    }

    private Point GetGeomPoint(XYZ point)
    {
        return Point.Create(point);
    }

    private void CreateDirShape()
    {
        // The shape is created first, then registered in MarkStorage, and then has its halftone
        // cleared; the last two steps need the new id.
        _dirShapeId = IoCContainer.DirectShapeCreator.CreateTopoPoint(_geomPoint);
        IoCContainer.MarkStorage.Set(_doc.GetElement(_dirShapeId));
        IoCContainer.ResolveMain<IInterfaceManager>().RemoveHalfTone(_dirShapeId);
    }

    public double? GetElevation()
    {
        return XYZPoint.Z;
    }

    #region RepresentationsIsValid

    public bool IsRepresentationValid()
    {
        if (_dirShapeId != null)
            if (!_dirShapeId.Equals(ElementId.InvalidElementId))
            {
                var elem = _doc.GetElement(_dirShapeId);
                if (elem == null) return false;
                return elem.IsValidObject;
            }

        return false;
    }

    #endregion

    private XYZ GetNewPoint(ITopoElement topo, XYZ addedVector)
    {
        var possPoint = XYZPoint + addedVector;
        // For example, (1,2,3) plus (0,0,1) gives (1,2,4), which is then replaced by the topo's
        // closest point when the topo element is valid.
        return IsTopoElemValid(topo) ? topo.GetClosestPoint(possPoint) : possPoint;
    }

    public void Update()
    {
    }

    private bool IsTopoElemValid(ITopoElement elem)
    {
        if (elem == null) return false;
        return elem.IsElemValid();
    }

    #endregion
}
