/*
 * Wraps one 3D point as an in-canvas control drawn through a TemporaryGraphicsManager. The control
 * is registered once to get an id. Every later image or position change edits the shared
 * _incanvasControlData and pushes it back with UpdateControl under that id. The id also works as
 * the on-scene flag: Remove sets it to -1, after which Execute does nothing. Moves are offsets
 * checked against an optional active work plane, and the cached bounding box is rebuilt from the
 * new point. CreateShape separately turns the point into a DirectShape element, and GetElementId
 * reports that element's id while the element stays valid.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class PointGraphicControl : IProfilePoint, IEditCommand
{
    /// <summary>
    /// Set true by SetHoveredOn and false by Execute; Undo and Redo pick their image by it.
    /// </summary>
    private bool _isHovered;
    private XYZ _point;
    /// <summary>
    /// One data object reused for every UpdateControl call, so image and position changes made by
    /// different methods build up in it.
    /// </summary>
    private readonly InCanvasControlData _incanvasControlData;
    private string _imagePathHover;
    private string _imagePathDeHover;
    private string _imagePathPointSelectedHover;
    private string _imagePathPointSelectedDeHover;
    private string _imagePathPointDeSelectedHover;
    private readonly TemporaryGraphicsManager _temporaryGraphicsManager;
    /// <summary>
    /// Temporary graphics id returned by AddControl; Remove sets it to -1, which IsOnScene reads as
    /// off the scene.
    /// </summary>
    private int _id;
    private readonly Document _document;
    private string _imagePathPointDeselected;
    private readonly IOptionsHolder _control;
    /// <summary>
    /// Built by CreateShape; it is checked with IsValidObject before use because the element can be
    /// deleted from the document.
    /// </summary>
    private DirectShape _directShape;
    /// <summary>
    /// Written only by SetHovered and read only by IsHovered, separate from _isHovered.
    /// </summary>
    private bool _isSelected;
    /// <summary>
    /// Holds the inverse of the last visibility passed to SetVisible; Normalize reads it.
    /// </summary>
    private bool _isEnabled;
    private readonly Reference _reference;
    /// <summary>
    /// Replaced by SetBoundingBox on each SetPosition that is not rejected.
    /// </summary>
    private RTree.Rectangle _boundingBox;
    /// <summary>
    /// When null, GetDistanceTo returns null instead of a distance.
    /// </summary>
    private System.Drawing.Point? _mousePosition;

    public bool IsHovered()
    {
        return _isSelected;
    }

    public int Id => _id;

    /// <summary>
    /// Registers the control with no linked element (InvalidElementId), keeps the returned id and
    /// adds itself to the options holder; Remove undoes both steps.
    /// </summary>
    private void Add()
    {
        _id = _temporaryGraphicsManager.AddControl(_incanvasControlData, ElementId.InvalidElementId);
        _control.Add2(this);
    }

    public void SetHoveredOn()
    {
        _incanvasControlData.ImagePath = _imagePathHover;
        _temporaryGraphicsManager.UpdateControl(_id, _incanvasControlData);
        _isHovered = true;
    }

    public bool IsHoveredOn()
    {
        return _isHovered;
    }

    public global::Controls.SelectedElementKind Type
    {
        get { return global::Controls.SelectedElementKind.Point; }
    }

    /// <summary>
    /// Restores the non-hover image and clears the hover flag, but only while the id is not -1.
    /// </summary>
    public void Execute()
    {
        if (!IsOnScene())
        {
            return;
        }

        _incanvasControlData.ImagePath = _imagePathDeHover;
        _temporaryGraphicsManager.UpdateControl(_id, _incanvasControlData);
        _isHovered = false;
    }

    public double? GetZValue()
    {
        return IsToolStatus().Z;
    }

    public ElementId GetElementId()
    {
        if (!IsDirectShapeValid())
        {
            return ElementId.InvalidElementId;
        }

        return _directShape.Id;
    }

    /// <summary>
    /// False both when no shape was created and when the element is no longer valid, so
    /// GetElementId returns InvalidElementId in either case.
    /// </summary>
    private bool IsDirectShapeValid()
    {
        return _directShape?.IsValidObject ?? false;
    }

    public void Undo()
    {
        // A hovered point gets the de-hover image, otherwise the selected-hover image.
        _incanvasControlData.ImagePath = _isHovered ? _imagePathDeHover : _imagePathPointSelectedHover;
        _temporaryGraphicsManager.UpdateControl(_id, _incanvasControlData);
    }

    public void Redo()
    {
        _incanvasControlData.ImagePath = _isHovered ? _imagePathPointSelectedDeHover : _imagePathPointDeSelectedHover;
        _temporaryGraphicsManager.UpdateControl(_id, _incanvasControlData);
    }

    public IList<IProfilePoint> GetWireframeLines()
    {
        return new List<IProfilePoint> { this };
    }

    public Reference GetReference()
    {
        return _reference;
    }

    public void Commit()
    {
    }

    public GraphicKind GetState()
    {
        return GraphicKind.TemporaryGraphic;
    }

    public XYZ IsToolStatus()
    {
        return _point;
    }

    public RTree.Rectangle GetBoundingBox()
    {
        return _boundingBox;
    }

    private void SetBoundingBox(RTree.Rectangle value)
    {
        _boundingBox = value;
    }

    public System.Drawing.Point? GetCursorPoint()
    {
        return _mousePosition;
    }

    private void SetMousePosition(System.Drawing.Point? value)
    {
        _mousePosition = value;
    }

    /// <summary>
    /// Moves the point by offset i. If the plane check returns null, the point, bounding box and
    /// drawn control are all left unchanged.
    /// </summary>
    public void SetPosition(ITopographyElement canvasWorkPlane, XYZ i)
    {
        var position = GetPoint(canvasWorkPlane, i);

        if (position == null)
        {
            return;
        }

        _point = position;
        // Must come after the assignment to _point, because GetBoundingBoxVar reads the point
        // through IsToolStatus.
        SetBoundingBox(GetBoundingBoxVar());

        _incanvasControlData.Position = _point;
        _temporaryGraphicsManager.UpdateControl(_id, _incanvasControlData);
    }

    private RTree.Rectangle GetBoundingBoxVar()
    {
        return ServiceContainer.GetSource().GetBoundingBox(new List<XYZ>
        {
            IsToolStatus()
        });
    }

    /// <summary>
    /// Example: point (1,2,0) plus i (0,0,5) gives (1,2,5). With no plane or an inactive one, that
    /// point is returned as is. Otherwise the plane's IsPointValid result is returned, and
    /// SetPosition treats a null result as a rejection.
    /// </summary>
    private XYZ GetPoint(ITopographyElement canvasWorkPlane, XYZ i)
    {
        var position = IsToolStatus() + i;

        if (!IsAbleToMove(canvasWorkPlane))
        {
            return position;
        }

        return canvasWorkPlane.IsPointValid(position);
    }

    private bool IsAbleToMove(ITopographyElement canvasWorkPlane)
    {
        if (canvasWorkPlane == null)
        {
            return false;
        }

        return canvasWorkPlane.IsActivated();
    }

    public IProfilePoint Copy(Transform a)
    {
        // Builds a new control at the transformed point with the same document; the parameterless
        // Copy does the same without a transform.
        var po = a.OfPoint(IsToolStatus());
        return new PointGraphicControl(_document, po, true);
    }

    public IProfilePoint Copy()
    {
        return new PointGraphicControl(_document, IsToolStatus(), true);
    }

    /// <summary>
    /// Removes the drawing and unregisters from the options holder, then sets the id to -1 so that
    /// IsOnScene returns false.
    /// </summary>
    public void Remove()
    {
        _temporaryGraphicsManager.RemoveControl(_id);
        _control.Remove(this);
        _id = -1;
    }

    public void Reverse()
    {
        // Overwrites the deselected-hover path with the plain deselected one, so later Redo calls
        // on a non-hovered point also show the deselected image.
        _imagePathPointDeSelectedHover = _imagePathPointDeselected;
        _incanvasControlData.ImagePath = _imagePathPointDeSelectedHover;
        _temporaryGraphicsManager.UpdateControl(_id, _incanvasControlData);
    }

    public bool IsOnScene()
    {
        return _id != -1;
    }

    public void Normalize()
    {
        // _isEnabled is false only after a SetVisible(true) call, so only then does this re-show
        // the control.
        if (_isEnabled)
        {
            return;
        }
        
        _temporaryGraphicsManager.SetVisibility(_id, true);
    }

    public void SetCursorPoint(System.Drawing.Point position)
    {
        SetMousePosition(position);
    }

    public double? GetDistanceTo(System.Drawing.Point position)
    {
        if (!GetCursorPoint().HasValue)
        {
            return null;
        }

        // Euclidean distance in screen units. Example: a stored (10,10) against (13,14) gives
        // sqrt(9+16) = 5.
        return Math.Sqrt(
            Math.Pow(GetCursorPoint().Value.X - position.X, 2) +
            Math.Pow(GetCursorPoint().Value.Y - position.Y, 2)
        );
    }

    public void CreateShape(Document document, IMarkable v)
    {
        // Needs an open transaction on document, as any Revit element creation does.
        _directShape = DirectShape.CreateElement(document, new ElementId(BuiltInCategory.OST_GenericModel));
        SetDirectShapeAsGenericModel(_directShape, true);
        var geometryObjects = new List<GeometryObject> { Autodesk.Revit.DB.Point.Create(_point) };
        // Sets the shape for Default and then Plan views. If either call throws, the shape is set
        // once through the overload without a view type.
        try
        {
            _directShape.SetShape(geometryObjects, DirectShapeTargetViewType.Default);
            _directShape.SetShape(geometryObjects, DirectShapeTargetViewType.Plan);
        }
        catch
        {
            _directShape.SetShape(geometryObjects);
        }
        v.Set(_directShape);
    }

    private void SetDirectShapeAsGenericModel(DirectShape directShape, bool v)
    {
        // Hosts whose version number is below 2021 are skipped; int.Parse throws on a non-numeric
        // version string.
        if (int.Parse(directShape.Document.Application.VersionNumber) < 2021)
        {
            return;
        }

        var options = directShape.GetOptions();

        if (options == null)
        {
            return;
        }

        // Reaches a non-public property by reflection. If it is absent, the ?. skips the set, but
        // the options are still written back. v true becomes 1 and false becomes 0, and any
        // exception is swallowed.
        var propertyInfo = typeof(DirectShapeOptions).GetProperty("ShapeTypeAsInt", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

        try
        {
            propertyInfo?.SetValue(options, Convert.ToInt32(v));
            directShape?.SetOptions(options);
        }
        catch (Exception)
        {
        }
    }

    public void SetHovered(bool isHovered)
    {
        _isSelected = isHovered;
    }

    public void SetVisible(bool isEnabled)
    {
        // Stores the opposite of the requested visibility, so SetVisible(false) makes Normalize
        // return without re-showing the control.
        _isEnabled = !isEnabled;
        _temporaryGraphicsManager.SetVisibility(_id, isEnabled);
    }
}
