/*
 * Shows a topography point as an in-canvas temporary graphic control in a Revit document, and can
 * also back it with a DirectShape element. The constructor resolves the image paths and builds a
 * spatial rectangle. By default it also registers the control with the document's
 * TemporaryGraphicsManager and with the shared temporary points storage, keeping the returned
 * control id. Selection, prehighlight and halftone states are shown by swapping the control's
 * image path and pushing it back through UpdateControl with that id. An id of -1 marks a point
 * whose control was never added or has been deleted.
 */
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;

using System;
using System.Collections.Generic;
using System.Drawing;
using Autodesk.Revit.DB;
using Common.DTO.TopoElementNS;
using Common.EnumsNS;
using CommonToolsNS.FiltersFactory;
using CommonToolsNS.Storages.MarkStorageNS;
using CommonToolsNS.TemporaryGraphicToolsNS.TemporaryGraphicImagesManagerNS;
using CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using HighlightedPointsManagerNS;
using IoC;
using Point = System.Drawing.Point;

internal class TemporaryGraphicTopoPoint : ITopoPoint, IHighlightElement
{
    private bool _isHighlighted;
    private XYZ _point;
    private readonly InCanvasControlData _inCanvasControlData;
    private string _regularImagePath;
    private string _prehighlightSelectedImagePath;
    private string _prehighlightNotSelectedImagePath;
    /// <summary>
    /// Starts as the regular image, and SetHalftone replaces it with the halftone image, so later
    /// Unhighlight and RemovePreHighlight calls return to halftone.
    /// </summary>
    private string _selectedImagePath;
    private string _unselectedImagePath;
    private readonly TemporaryGraphicsManager _temporaryGraphicsManager;
    /// <summary>
    /// Holds -1 until Add stores the id returned by AddControl, and again after Delete.
    /// </summary>
    private int _id;
    private readonly Document _doc;
    private string _halfToneImagePath;
    private readonly ITemporaryPointsStorage _temporaryPointsStorage;
    private DirectShape _directShape;
    private bool _isTemporary;
    /// <summary>
    /// Set by SetVisibility(false), so Update does not re-show a point that was hidden on purpose.
    /// </summary>
    private bool _wasHidden = false;

    public bool IsTemporary => _isTemporary;

    public int Id => _id;

    /// <summary>
    /// SetPathsForImages must run before the control data is built, because that uses
    /// _regularImagePath. With addToCanvas false the id stays -1 and the point is not put in the
    /// storage.
    /// </summary>
    public TemporaryGraphicTopoPoint(Document doc, XYZ point, bool addToCanvas = true)
    {
        _doc = doc;

        _id = -1;
        _wasHidden = false;
        _temporaryPointsStorage = IoCContainer.ResolveMain<ITemporaryPointsStorage>();
        _point = point;

        SetPathsForImages();

        Rectangle = CreateRectangle();

        _temporaryGraphicsManager = TemporaryGraphicsManager.GetTemporaryGraphicsManager(doc);
        _isHighlighted = false;

        _inCanvasControlData = new InCanvasControlData(_regularImagePath, point);

        if (addToCanvas)
        {
            Add();
        }
    }

    /// <summary>
    /// Delete reverses both steps: it removes the control and takes the point out of the storage.
    /// </summary>
    private void Add()
    {
        _id = _temporaryGraphicsManager.AddControl(_inCanvasControlData, ElementId.InvalidElementId);
        _temporaryPointsStorage.Add(this);
    }

    private void SetPathsForImages()
    {
        var temporaryGraphicImagesManager = IoCContainer.ResolveMain<ITemporaryGraphicImagesManager>();

        _regularImagePath = temporaryGraphicImagesManager.GetFilePath(TemporaryGraphicImageType.Point);
        _unselectedImagePath = _regularImagePath;
        _prehighlightSelectedImagePath = temporaryGraphicImagesManager.GetFilePath(TemporaryGraphicImageType.PrehighlightSelected);
        _prehighlightNotSelectedImagePath = temporaryGraphicImagesManager.GetFilePath(TemporaryGraphicImageType.PrehighlightNotSelected);
        _halfToneImagePath = temporaryGraphicImagesManager.GetFilePath(TemporaryGraphicImageType.PointHalfTone);
        _selectedImagePath = temporaryGraphicImagesManager.GetFilePath(TemporaryGraphicImageType.Selected);
    }

    public void Highlight()
    {
        _inCanvasControlData.ImagePath = _selectedImagePath;
        _isHighlighted = true;
        _temporaryGraphicsManager.UpdateControl(_id, _inCanvasControlData);
    }

    public bool IsHighlighted => _isHighlighted;

    public TopoHighlightedElementType Type => TopoHighlightedElementType.InCanvasControl;

    /// <summary>
    /// Returns early while the id is -1, which leaves _isHighlighted unchanged.
    /// </summary>
    public void Unhighlight()
    {
        if (!IsRepresentationValid())
        {
            return;
        }

        _inCanvasControlData.ImagePath = _unselectedImagePath;
        _temporaryGraphicsManager.UpdateControl(_id, _inCanvasControlData);
        _isHighlighted = false;
    }

    public double? GetElevation()
    {
        return XYZPoint.Z;
    }

    /// <summary>
    /// Returns an invalid id until CreateDirectShape has run, and also once the element is no
    /// longer a valid object, for example after it is deleted.
    /// </summary>
    public ElementId GetMainElemId()
    {
        if (!IsElemValid())
        {
            return ElementId.InvalidElementId;
        }

        return _directShape.Id;
    }

    private bool IsElemValid()
    {
        var el = _directShape;

        if (el == null)
        {
            return false;
        }

        return el.IsValidObject;
    }

    /// <summary>
    /// The hover image depends on the selection flag, so a selected point looks different under the
    /// cursor from an unselected one. RemovePreHighlight uses the same flag to restore the image.
    /// </summary>
    public void PreHighlight()
    {
        _inCanvasControlData.ImagePath = _isHighlighted ? _prehighlightSelectedImagePath : _prehighlightNotSelectedImagePath;
        _temporaryGraphicsManager.UpdateControl(_id, _inCanvasControlData);
    }

    public void RemovePreHighlight()
    {
        _inCanvasControlData.ImagePath = _isHighlighted ? _selectedImagePath : _unselectedImagePath;
        _temporaryGraphicsManager.UpdateControl(_id, _inCanvasControlData);
    }

    public IList<ITopoPoint> GetTopoPoints()
    {
        return new List<ITopoPoint> { this };
    }

    public Reference Reference { get; }

    /// <summary>
    /// Does nothing, because the position only changes through ResetPointInTopo.
    /// </summary>
    public void RecalculatePoints()
    {
        return;
    }

    public TopoPointType TopoPointType => TopoPointType.TemporaryGraphicPoint;

    public XYZ XYZPoint => this._point;

    public RTree.Rectangle Rectangle { get; private set; }
    public Point? ScreenPoint { get; private set; }

    /// <summary>
    /// Moves the point, updates the control's position and rebuilds Rectangle so the spatial index
    /// matches the new location. It returns early only if GetNewPoint yields null.
    /// </summary>
    public void ResetPointInTopo(ITopoElement topo, XYZ addedVector)
    {
        var newPoint = GetNewPoint(topo, addedVector);

        if (newPoint == null)
        {
            return;
        }

        _point = newPoint;
        _inCanvasControlData.Position = _point;
        _temporaryGraphicsManager.UpdateControl(_id, _inCanvasControlData);
        Rectangle = CreateRectangle();
    }

    private RTree.Rectangle CreateRectangle()
    {
        return IoCContainer.RectangleCreator
            .CreateRectangleFromPoints(new List<XYZ> { XYZPoint });
    }

    /// <summary>
    /// For example, (10,5,2) plus (1,0,0) gives (11,5,2). With a valid topo element, that is
    /// replaced by topo.GetClosestPoint((11,5,2)). With a null or invalid element, (11,5,2) is
    /// kept.
    /// </summary>
    private XYZ GetNewPoint(ITopoElement topo, XYZ addedVector)
    {
        var newPoint = XYZPoint + addedVector;

        if (!IsValid(topo))
        {
            return newPoint;
        }

        return topo.GetClosestPoint(newPoint);
    }

    private bool IsValid(ITopoElement elem)
    {
        if (elem == null)
        {
            return false;
        }

        return elem.IsElemValid();
    }

    /// <summary>
    /// The new point gets its own control id and storage entry. Highlight, halftone, visibility and
    /// the DirectShape are not carried over; Clone behaves the same way.
    /// </summary>
    public ITopoPoint CreateTransformed(Transform transform)
    {
        var point = transform.OfPoint(XYZPoint);
        return new TemporaryGraphicTopoPoint(_doc, point, true);
    }

    public ITopoPoint Clone()
    {
        return new TemporaryGraphicTopoPoint(_doc, XYZPoint, true);
    }

    public void Delete()
    {
        _temporaryGraphicsManager.RemoveControl(_id);
        _id = -1;
        _temporaryPointsStorage.Remove(this);
    }

    public void SetHalftone()
    {
        _unselectedImagePath = _halfToneImagePath;
        _inCanvasControlData.ImagePath = _unselectedImagePath;
        _temporaryGraphicsManager.UpdateControl(_id, _inCanvasControlData);
    }

    public bool IsRepresentationValid()
    {
        return _id != -1;
    }

    /// <summary>
    /// Re-shows the control unless SetVisibility(false) was the last visibility call.
    /// </summary>
    public void Update()
    {
        if (_wasHidden)
        {
            return;
        }

        _temporaryGraphicsManager.SetVisibility(_id, true);
    }

    public void SetScreenPosition(Point screenPoint)
    {
        ScreenPoint = screenPoint;
    }

    /// <summary>
    /// Gives the Euclidean pixel distance, or null before SetScreenPosition has been called. For
    /// example, ScreenPoint (3,4) and position (0,0) give 5.
    /// </summary>
    public double? ScreenDistanceTo(Point position)
    {
        if (!ScreenPoint.HasValue)
        {
            return null;
        }

        return Math.Sqrt(Math.Pow(ScreenPoint.Value.X - position.X, 2) + Math.Pow(ScreenPoint.Value.Y - position.Y, 2));
    }

    /// <summary>
    /// Creates a Generic Model DirectShape that holds a single point at the current position. If
    /// setting the shape for the Default or Plan view type throws, it falls back to the SetShape
    /// overload without a view type. The element is then handed to markStorage.
    /// </summary>
    public void CreateDirectShape(Document doc, IMarkStorage markStorage)
    {
        _directShape = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
        SetPresentationType(_directShape, true);
        var geometry = new List<GeometryObject> { Autodesk.Revit.DB.Point.Create(_point) };

        try
        {
            _directShape.SetShape(geometry, DirectShapeTargetViewType.Default);
            _directShape.SetShape(geometry, DirectShapeTargetViewType.Plan);
        }
        catch
        {
            _directShape.SetShape(geometry);
        }

        markStorage.Set(_directShape);
    }

    /// <summary>
    /// Acts only when the application version number is 2025 or higher. The DirectShapeOptions
    /// property is looked up by name through reflection and set to 1 or 0. Any exception while
    /// setting it is swallowed, which leaves the options as they were.
    /// </summary>
    private void SetPresentationType(DirectShape directShape, bool onTopOfModelElements)
    {
        if (int.Parse(directShape.Document.Application.VersionNumber) < 2025)
        {
            return;
        }

        var opt = directShape.GetOptions();

        if (opt == null)
        {
            return;
        }

        var prop = typeof(DirectShapeOptions).GetProperty("Show_pickpoint_on_top_of_model_elements_for_direct_shape_in_panel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);

        try
        {
            if (prop != null)
            {
                prop.SetValue(opt, Convert.ToInt32(onTopOfModelElements));
            }
            
            if (directShape != null)
            {
                directShape.SetOptions(opt);            
            }
        }
        catch (Exception)
        {
        }
    }

    public void SetIsTemporary(bool value)
    {
        _isTemporary = value;
    }

    /// <summary>
    /// Records an explicit hide so that a later Update does not undo it.
    /// </summary>
    public void SetVisibility(bool isVisible)
    {
        _wasHidden = isVisible == false;
        _temporaryGraphicsManager.SetVisibility(_id, isVisible);
    }
}
