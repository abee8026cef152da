/*
 * Wraps one straight crease segment between two points so it can be drawn, highlighted and picked
 * in a Revit document. Construction stores the endpoints, a bound Line and an R-tree rectangle for
 * it, and a copy of the line lifted slightly along Z, which is what gets drawn as a DirectShape.
 * Show creates that DirectShape and registers it with the mark storage. The highlight methods
 * restyle the lifted curve and push it back onto the same element, so they need Show or the
 * element-id constructor first. A screen-space line set from outside supports picking by cursor
 * distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using RTree;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.StoragesNS.EnvCreaseMarkStorageNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;

internal class EnvCrease : IHighlightElement
{
    /// <summary>
    /// Stays unset until Show runs, unless the element-id constructor supplied an existing
    /// DirectShape.
    /// </summary>
    private ElementId _dirShapeId;
    private IDirectShapeCreator _directShapeCreator;
    private Line _line;
    private IInterfaceManager _interfaceManager;
    private Document _doc;
    /// <summary>
    /// Copy of _line shifted up along Z, so the drawn curve sits just above the crease geometry.
    /// </summary>
    private Curve _curveToShow;
    private XYZ _secondPosition;
    private XYZ _firstPosition;
    /// <summary>
    /// Remembered so RemovePreHighlight can go back to the selected style rather than the plain
    /// one.
    /// </summary>
    private bool _isHighlighted;
    /// <summary>
    /// Line in screen pixel coordinates with Z at 0, set by SetScreenLine and used only for cursor
    /// distance.
    /// </summary>
    private Line _screenLine;

    public RTree.Rectangle Rectangle { get; private set; }

    public Line Line => _line;

    public int? Id { get; private set; }

    public bool IsValid { get; private set; }

    public EnvCrease(Document doc, Line line, int id)
    {
        Id = id;

        // _dirShapeId stays unset here, so Show must run before highlighting or marking can reach
        // an element.
        CreateFromPoints(doc, line.GetEndPoint(0), line.GetEndPoint(1));
    }

    public EnvCrease(Document doc, XYZ firstPosition, XYZ secondPosition, int id, ElementId elementId)
    {
        Id = id;

        CreateFromPoints(doc, firstPosition, secondPosition);

        // Attaches to an already drawn DirectShape, so no new element is created for this crease.
        _dirShapeId = elementId;
    }

    private void CreateFromPoints(Document doc, XYZ firstPosition, XYZ secondPosition)
    {
        _doc = doc;
        // Endpoints 0.001 or less apart make the crease invalid, and the early return leaves the
        // line, rectangle, services and curve unset. Every public drawing method checks IsValid
        // first for this reason.
        IsValid = firstPosition.DistanceTo(secondPosition) > 0.001;

        if (!IsValid)
            return;

        _secondPosition = secondPosition;
        _firstPosition = firstPosition;

        _interfaceManager = IoCContainer.ResolveMain<IInterfaceManager>();

        _line = Line.CreateBound(firstPosition, secondPosition);

        Rectangle = CalculateRectangle();

        _directShapeCreator = IoCContainer.ResolveMain<IDirectShapeCreator>();

        DefineCurveToShow();
    }

    private RTree.Rectangle CalculateRectangle()
    {
        var rectangleCreator = IoCContainer.ResolveMain<IRectangleCreator>();

        return rectangleCreator.GetRectangle(_line);
    }

    private void DefineCurveToShow()
    {
        // The shift is 0.6 / 20.48, about 0.0293 along Z.
        _curveToShow = _line.CreateTransformed(Transform.CreateTranslation(0.6 * XYZ.BasisZ / 20.48));

        _interfaceManager.SetLineStyle(_curveToShow, InnerLineStyle.CreaseHighlighted);
    }

    private void Mark()
    {
        // Marking needs a live element, because the storage is keyed by the element fetched from
        // _dirShapeId.
        if (!IsValidId())
            return;

        IoCContainer.ResolveMain<IEnvCreaseMarkStorage>().Mark(_doc.GetElement(_dirShapeId), this);
    }

    public void Show()
    {
        if (!IsValid)
            return;

        // The returned id replaces any earlier one, so calling Show twice points this crease at
        // the newer shape.
        _dirShapeId = _directShapeCreator.Create(_curveToShow, true);

        Mark();
    }

    public EnvCrease(Document doc, SlabShapeCrease crease)
    {
        // Takes the first two vertex positions as the segment ends.
        var endPoints = crease.EndPoints.Cast<SlabShapeVertex>().Select(s => s.Position).ToList();

        CreateFromPoints(doc, endPoints[0], endPoints[1]);

        // Set after CreateFromPoints and may be null when neither reflection lookup yields an int.
        Id = GetIdFromCrease(crease);
    }

    private int? GetIdFromCrease(SlabShapeCrease slabShapeCrease)
    {
        var idFromInternalProperty = GetIdFromInternalProperty(slabShapeCrease);

        // The non-public field is tried only when the public property is missing or its value is
        // not an int.
        return idFromInternalProperty ?? GetIdFromPrivateField(slabShapeCrease);
    }


    private int? GetIdFromInternalProperty(SlabShapeCrease slabShapeCrease)
    {
        var idProperty = typeof(SlabShapeCrease).GetProperty("Id", BindingFlags.Public | BindingFlags.Instance);

        return idProperty?.GetValue(slabShapeCrease) as int?;
    }

    private int? GetIdFromPrivateField(SlabShapeCrease slabShapeCrease)
    {
        var idField = typeof(SlabShapeCrease).GetField("m_dUniqueId", BindingFlags.NonPublic | BindingFlags.Instance);

        return idField?.GetValue(slabShapeCrease) as int?;
    }

    public void Highlight()
    {
        if (!IsValid)
            return;

        _interfaceManager.SetLineStyle(_curveToShow, InnerLineStyle.SectionHighlighted);

        List<GeometryObject> shape = new List<GeometryObject> { _curveToShow };

        _directShapeCreator.SetShapeForAbsoluteVisibility(_doc.GetElement(_dirShapeId) as DirectShape, shape);

        _isHighlighted = true;
    }

    public void RemovePreHighlight()
    {
        if (!IsValid)
            return;

        // Ending a pre-highlight restores the selected style if Highlight was in effect, otherwise
        // the plain crease style.
        var lineStyle = IsHighlighted ? InnerLineStyle.SectionHighlighted : InnerLineStyle.CreaseHighlighted;

        _interfaceManager.SetLineStyle(_curveToShow, lineStyle);

        List<GeometryObject> shape = new List<GeometryObject> { _curveToShow };

        _directShapeCreator.SetShapeForAbsoluteVisibility(_doc.GetElement(_dirShapeId) as DirectShape,
            shape);
    }

    public bool IsHighlighted => _isHighlighted;

    public TopoHighlightedElementType Type => TopoHighlightedElementType.Crease;

    public void Unhighlight()
    {
        if (!IsValid)
            return;

        _interfaceManager.SetLineStyle(_curveToShow, InnerLineStyle.CreaseHighlighted);

        List<GeometryObject> shape = new List<GeometryObject> { _curveToShow };

        _directShapeCreator.SetShapeForAbsoluteVisibility(_doc.GetElement(_dirShapeId) as DirectShape,
            shape);

        _isHighlighted = false;
    }

    public double? GetElevation()
    {
        // Returns a Z only for a level segment; ends differing in Z by 1E-06 or more give null.
        if (Math.Abs(_firstPosition.Z - _secondPosition.Z) < 1E-06)
            return _firstPosition.Z;

        return null;
    }

    public ElementId GetMainElemId()
    {
        return !IsValidId() ? ElementId.InvalidElementId : _dirShapeId;
    }

    public void PreHighlight()
    {
        if (!IsValid)
            return;

        _interfaceManager.SetLineStyle(_curveToShow, InnerLineStyle.CreaseLocationLineHighlighted);

        List<GeometryObject> shape = new List<GeometryObject> { _curveToShow };

        _directShapeCreator.SetShapeForAbsoluteVisibility(_doc.GetElement(_dirShapeId) as DirectShape,
            shape);
    }

    public IList<ITopoPoint> GetTopoPoints()
    {
        // Endpoints with no matching topo point are dropped, so the list can hold zero, one or two
        // entries.
        return new List<XYZ> { _firstPosition, _secondPosition }.Select(IoCContainer
            .ResolveMain<ITopoPointsCollector>().GetTopoPointByPoint).Where(x => x != null).ToList();
    }

    public Reference Reference => !IsValidId() ? null : new Reference(_doc.GetElement(_dirShapeId));

    public void RecalculatePoints()
    {
    }

    private bool IsValidId()
    {
        // An id counts only if it is set, not InvalidElementId, and still resolves to a live
        // element in the document.
        if (_dirShapeId is null || _dirShapeId.Equals(ElementId.InvalidElementId))
            return false;

        var element = _doc.GetElement(_dirShapeId);

        return element is not null && element.IsValidObject;
    }

    public bool AreSame(EnvCrease crease)
    {
        var creaseEndPoints = Enumerable.Range(0, 2)
            .Select(s => crease.Line.GetEndPoint(s)).ToList();

        // Endpoints are matched in either order within 1E-06. A crease from A to B therefore
        // equals one from B to A.
        return ((_secondPosition.DistanceTo(creaseEndPoints[0]) < 1E-06) &&
                (_firstPosition.DistanceTo(creaseEndPoints[1]) < 1E-06)) ||
               ((_firstPosition.DistanceTo(creaseEndPoints[0]) < 1E-06) &&
                (_secondPosition.DistanceTo(creaseEndPoints[1]) < 1E-06));
    }

    public bool IsEndPoint(XYZ point)
    {
        return new List<XYZ> { _firstPosition, _secondPosition }.Any(x => x.DistanceTo(point) < 1E-06);
    }

    public void SetNewLine(Line line)
    {
        // IsValid is not recomputed here; the check below uses the value from construction.
        _line = line;

        _firstPosition = line.GetEndPoint(0);
        _secondPosition = line.GetEndPoint(1);

        Rectangle = CalculateRectangle();

        DefineCurveToShow();

        if (IsValid)
        {
            var shape = new List<GeometryObject> { _curveToShow };

            // Rewrites the existing DirectShape in place instead of creating a new one, then
            // re-registers it with the mark storage.
            _directShapeCreator.SetShapeForAbsoluteVisibility(_doc.GetElement(_dirShapeId) as DirectShape,
                shape);

            Mark();
        }
        
        // DefineCurveToShow reset the style to plain, so a selected crease is highlighted again.
        if (IsHighlighted)
            Highlight();
    }

    public void SetScreenLine(Line line)
    {
        _screenLine = line;
    }

    public double? GetScreenDistanceWithEndChecking(System.Drawing.Point point)
    {
        if (_screenLine is null)
            return null;

        var xyzPoint = new XYZ(point.X, point.Y, 0);

        // Distance is measured from the cursor to its projection onto the screen line, in pixels.
        var projection = _screenLine.Project(xyzPoint);

        return projection.XYZPoint.DistanceTo(xyzPoint);
    }

    public Line GetScreenLine()
    {
        return _screenLine;
    }
}
