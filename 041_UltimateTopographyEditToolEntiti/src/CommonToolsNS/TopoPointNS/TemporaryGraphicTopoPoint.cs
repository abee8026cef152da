/*
 * Shows a topography point as an in-canvas image through the document's TemporaryGraphicsManager
 * instead of as a model element. One InCanvasControlData is kept for the whole lifetime: its image
 * path or position is changed, then pushed back with UpdateControl under the control id. The id is
 * -1 until Add registers the control, and it returns to -1 after Delete. Highlight states swap
 * among image paths resolved once in the constructor. CreateDirectShape can also build a real
 * DirectShape point in the document, which GetMainElemId reports while that element stays valid.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using RTree;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.HighlightedPointsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Storages.MarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryGraphicImagesManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.IoC;
using Point = System.Drawing.Point;
using Rectangle = RTree.Rectangle;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

internal class TemporaryGraphicTopoPoint : ITopoPoint, IHighlightElement
{
    /// <summary>
    /// Selection state. It decides which pre-highlight image PreHighlight shows and which image
    /// RemovePreHighlight restores.
    /// </summary>
    private bool _isHighlighted;
    private XYZ _point;
    private readonly InCanvasControlData _inCanvasControlData;
    private string _regularImagePath;
    private string _prehighlightSelectedImagePath;
    private string _prehighlightNotSelectedImagePath;
    private string _selectedImagePath;
    /// <summary>
    /// Starts equal to the regular image. SetHalftone replaces it, so later Unhighlight and
    /// RemovePreHighlight calls show the halftone image instead.
    /// </summary>
    private string _unselectedImagePath;
    private readonly TemporaryGraphicsManager _temporaryGraphicsManager;
    /// <summary>
    /// -1 means no canvas control is registered. IsRepresentationValid relies on this sentinel.
    /// </summary>
    private int _id;
    private readonly Document _doc;
    private string _halfToneImagePath;
    private readonly ITemporaryPointsStorage _temporaryPointsStorage;
    private DirectShape _directShape;
    private bool _isTemporary;
    /// <summary>
    /// Set by SetVisibility so that Update does not make a point visible again after it was hidden
    /// explicitly.
    /// </summary>
    private bool _wasHidden;
    public bool IsTemporary => _isTemporary;

    public int Id => _id;



    public TemporaryGraphicTopoPoint(Document doc, XYZ point, bool addToCanvas = true)
    {
        _doc = doc;
        // This must run before the control data is built below, because that constructor reads
        // _regularImagePath.
        SetPathsForImages();
        _point = point;
        _id = -1;
        _temporaryGraphicsManager = TemporaryGraphicsManager.GetTemporaryGraphicsManager(doc);
        _inCanvasControlData = new InCanvasControlData(_regularImagePath, point);
        _temporaryPointsStorage = IoCContainer.ResolveMain<ITemporaryPointsStorage>();
        // Built after _point is assigned, because CreateRectangle reads XYZPoint.
        Rectangle = CreateRectangle();
        _isHighlighted = false;
        _wasHidden = false;

        // When addToCanvas is false, no control is registered and the point is not put into the
        // temporary points storage. The id stays -1, so IsRepresentationValid returns false.
        if (addToCanvas)
            Add();
    }

    private void Add()
    {
        _id = _temporaryGraphicsManager.AddControl(_inCanvasControlData, ElementId.InvalidElementId);
        _temporaryPointsStorage.Add(this);
    }

    private void SetPathsForImages()
    {
        var tempImgsManager = IoCContainer.ResolveMain<ITemporaryGraphicImagesManager>();
        _regularImagePath = tempImgsManager.GetFilePath(TemporaryGraphicImageType.RegularPoint);
        _prehighlightSelectedImagePath = tempImgsManager.GetFilePath(TemporaryGraphicImageType.PreHighlightedSelectedPoint);
        _halfToneImagePath = tempImgsManager.GetFilePath(TemporaryGraphicImageType.HalfTone);
        _unselectedImagePath = _regularImagePath;
        _prehighlightNotSelectedImagePath = tempImgsManager.GetFilePath(TemporaryGraphicImageType.PreHiglightedPoint);
        _selectedImagePath = tempImgsManager.GetFilePath(TemporaryGraphicImageType.SelectedPoint);
    }

    public void Highlight()
    {
        _inCanvasControlData.ImagePath = _selectedImagePath;
        _temporaryGraphicsManager.UpdateControl(_id, _inCanvasControlData);
        _isHighlighted = true;
    }

    public bool IsHighlighted => _isHighlighted;
    public TopoHighlightedElementType Type => TopoHighlightedElementType.Point;


    public void Unhighlight()
    {
        // Returns early when no control exists. In that case _isHighlighted keeps its current
        // value.
        if (!IsRepresentationValid())
            return;
        _inCanvasControlData.ImagePath = _unselectedImagePath;
        _temporaryGraphicsManager.UpdateControl(_id, _inCanvasControlData);
        _isHighlighted = false;
    }

    public double? GetElevation() => XYZPoint.Z;

    public ElementId GetMainElemId()
    {
        if (!IsElemValid())
            return ElementId.InvalidElementId;

        return _directShape.Id;
    }

    private bool IsElemValid() => _directShape?.IsValidObject ?? false;

    public void PreHighlight()
    {
        // For example, a selected point being hovered shows the selected pre-highlight image. An
        // unselected point shows the plain pre-highlight image.
        _inCanvasControlData.ImagePath = _isHighlighted
            ? _prehighlightSelectedImagePath
            : _prehighlightNotSelectedImagePath;
        _temporaryGraphicsManager.UpdateControl(_id, _inCanvasControlData);
    }

    public void RemovePreHighlight()
    {
        _inCanvasControlData.ImagePath = _isHighlighted
            ? _selectedImagePath
            : _unselectedImagePath;
        _temporaryGraphicsManager.UpdateControl(_id, _inCanvasControlData);
    }

    public IList<ITopoPoint> GetTopoPoints()
    {
        return new List<ITopoPoint>
        {
            this,
        };
    }

    public Reference Reference { get; }

    public void RecalculatePoints() { }

    public TopoPointType TopoPointType => TopoPointType.Standard;

    public XYZ XYZPoint => _point;

    public Rectangle Rectangle { get; private set; }
    public Point? ScreenPoint { get; private set; }

    public void ResetPointInTopo(
        ITopoElement topo,
        XYZ addedVector)
    {
        // Example: a point at (0,0,5) moved by (1,0,0) becomes (1,0,5). If the topo is valid, the
        // result is then snapped to its closest point. If the result is null, the point, its
        // rectangle and the control all stay unchanged.
        var pointToSet = GetNewPoint(topo, addedVector);

        if (pointToSet == null)
            return;

        _point = pointToSet;
        // The rectangle is rebuilt so it follows the moved point.
        Rectangle = CreateRectangle();
        _inCanvasControlData.Position = _point;
        _temporaryGraphicsManager.UpdateControl(_id, _inCanvasControlData);
    }

    private Rectangle CreateRectangle()
    {
        return IoCContainer.RectangleCreator
            .CreateRectangleFromPoints(new List<XYZ>
            {
                XYZPoint,
            });
    }

    private XYZ GetNewPoint(
        ITopoElement topo,
        XYZ addedVector)
    {
        var pointToSet = XYZPoint + addedVector;

        // A null or invalid topo leaves the moved point unsnapped.
        return IsValid(topo)
            ? topo.GetClosestPoint(pointToSet)
            : pointToSet;
    }

    private bool IsValid(ITopoElement elem)
    {
        return elem != null && elem.IsElemValid();
    }

    public ITopoPoint CreateTransformed(Transform transform)
    {
        var newPoint = transform.OfPoint(XYZPoint);
        // The copy is registered as its own canvas control right away. It starts with the regular
        // image, not highlighted and not halftone.
        return new TemporaryGraphicTopoPoint(_doc, newPoint, true);
    }

    public ITopoPoint Clone()
    {
        return new TemporaryGraphicTopoPoint(_doc, XYZPoint, true);
    }

    public void Delete()
    {
        // Removes the control from the canvas and the point from the shared storage, then marks
        // the representation as invalid.
        _temporaryGraphicsManager.RemoveControl(_id);
        _temporaryPointsStorage.Remove(this);
        _id = -1;
    }

    public void SetHalftone()
    {
        // This lasts beyond the current call: every later return to the unselected state uses the
        // halftone image.
        _unselectedImagePath = _halfToneImagePath;
        _inCanvasControlData.ImagePath = _unselectedImagePath;
        _temporaryGraphicsManager.UpdateControl(_id, _inCanvasControlData);
    }

    public bool IsRepresentationValid()
    {
        return _id != -1;
    }

    public void Update()
    {
        // Re-shows the control unless SetVisibility last hid it.
        if (_wasHidden)
            return;

        _temporaryGraphicsManager.SetVisibility(_id, true);
    }

    public void SetScreenPosition(Point screenPoint)
    {
        ScreenPoint = screenPoint;
    }

    public double? ScreenDistanceTo(Point position)
    {
        // Euclidean distance in screen coordinates. For example, a stored point (3,4) and a
        // position (0,0) give 5. The result is null until SetScreenPosition has been called.
        return ScreenPoint == null
            ? null
            : Math.Sqrt(Math.Pow((ScreenPoint.Value.X - position.X), 2) +
                Math.Pow((ScreenPoint.Value.Y - position.Y), 2));
    }

    public void CreateDirectShape(Document doc, IMarkStorage markStorage)
    {
        // Creates the point as a Generic Model DirectShape in the given document, separate from
        // the canvas control.
        _directShape = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
        SetPresentationType(_directShape, true);

        var geometry = new List<GeometryObject>
        {
            Autodesk.Revit.DB.Point.Create(_point),
        };

        // Tries to set the shape for the topography and groove-cut view types. Any exception falls
        // back to a plain SetShape call with the same geometry.
        try
        {
            _directShape.SetShape(geometry, DirectShapeTargetViewType.TopographyType);
            _directShape.SetShape(geometry, DirectShapeTargetViewType.GrooveCutType);
        }
        catch
        {
            _directShape.SetShape(geometry);
        }

        // Hands the new shape to the mark storage.
        markStorage.Set(_directShape);
    }

    private void SetPresentationType(DirectShape directShape, bool onTopOfModelElements)
    {
        // The application version number is parsed as an integer. Versions below 2022 return here,
        // leaving the shape's options untouched.
        var fileVersion = int.Parse(directShape.Document.Application.VersionNumber);

        if (fileVersion < 2022)
            return;
        
        var directShapeOptions = directShape.GetOptions();

        if (directShapeOptions == null)
            return;

        // The property is looked up by name through reflection. If it is absent, propInfo is null
        // and nothing is set.
        var propInfo =
            typeof(DirectShapeOptions).GetProperty("ReferencingOption", BindingFlags.Public | BindingFlags.Instance);

        try
        {
            // true is written as 1 and false as 0. Any exception is swallowed, so the shape keeps
            // its existing options.
            propInfo?.SetValue(directShapeOptions,
                Convert.ToInt32(onTopOfModelElements));

            directShape?.SetOptions(directShapeOptions);
        }
        catch (Exception)
        {
        }
    }

    public void SetIsTemporary(bool value)
    {
        _isTemporary = value;
    }

    public void SetVisibility(bool isVisible)
    {
        // Remembered so that a later Update call does not undo the hiding.
        _wasHidden = !isVisible;

        _temporaryGraphicsManager.SetVisibility(_id, isVisible);
    }
}
