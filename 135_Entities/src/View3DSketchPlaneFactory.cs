/*
 * Builds a temporary horizontal sketch plane for a 3D view, shows it, and later puts the view back
 * as it was. Activate first points the view straight down and assigns a vertical plane. It then
 * builds a horizontal plane at an elevation worked out from the visible elements, a detail
 * component inside an active section box, and the view's sketch-plane element. Next it shows the
 * work plane with temporary point shapes, restores the view's orientation and deletes the points.
 * The original sketch plane, the grid element's overrides and its elevation are saved in fields so
 * that Reset can restore them. Every document change relies on the caller's open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS;

class View3DSketchPlaneFactory : ISketchPlaneFactory
{
    /// <summary>
    /// Set only at the end of Activate and never cleared here, so the manager activates each
    /// instance once.
    /// </summary>
    public bool IsActivated { get; private set; }
    private readonly View3D _view3D;
    private readonly Document _document;
    /// <summary>
    /// Holds the orientation saved before ChangeViewOrientation turns the view. ReoreintView puts
    /// it back, so SetSketchPlane must run before ReoreintView.
    /// </summary>
    private ViewOrientation3D _viewOrientation3D;
    private IList<ElementId> _pointsElementIds;
    private readonly SketchPlane _sketchPlane;
    private OverrideGraphicSettings _overrideGraphicSettings;
    private double? _elevation;
    /// <summary>
    /// The first sketch-grid element that depends on the view, or null. Every method that uses it
    /// returns early when it is null.
    /// </summary>
    private readonly Element _workPlaneElement;

    public View3DSketchPlaneFactory(View3D view3D)
    {
        _view3D = view3D;
        _document = view3D.Document;
        _sketchPlane = view3D.SketchPlane;
        _workPlaneElement = FindElementInDependentElements();
        IsActivated = false;
    }

    public void Activate()
    {
        SetSketchPlane();
        ReoreintView();
        HideElementElevationSketchPointsInView();
        IsActivated = true;
    }

    private void SetSketchPlane()
    {
        // The normal is a horizontal axis, so the plane is vertical and passes through the origin.
        // Example: a view direction of (0,0,-1) gives the X axis as normal.
        var plane = Plane.CreateByNormalAndOrigin(GetComplanarNonParallelVector(), XYZ.Zero);
        var planeElement = SketchPlane.Create(_document, plane);
        ChangeViewOrientation();
        _view3D.SketchPlane = planeElement;
    }

    private XYZ GetComplanarNonParallelVector()
    {
        var normalizedVector = _view3D.ViewDirection.Normalize();
        // Uses X unless the normalized view direction equals +X or -X, in which case Y is used
        // instead.
        if (!normalizedVector.Equals(XYZ.BasisX) && !normalizedVector.Equals(XYZ.BasisX.Negate()))
        {
            return XYZ.BasisX;
        }

        return XYZ.BasisY;
    }

    private void ChangeViewOrientation()
    {
        _viewOrientation3D = _view3D.GetOrientation();
        // Keeps the eye position but sets Y as the up direction and -Z as the forward direction,
        // so the view looks straight down.
        ViewOrientation3D viewOrientation3D = new ViewOrientation3D(_viewOrientation3D.EyePosition, XYZ.BasisY, XYZ.BasisZ.Negate());
        _view3D.SetOrientation(viewOrientation3D);
    }

    private void ReoreintView()
    {
        // The elevation is worked out before the points are created and the plane is assigned. The
        // steps end with the new plane assigned, the saved orientation back, and the temporary
        // points removed.
        var sketchPlane = CreateHorisontalSketchPlane();
        _pointsElementIds = CreateSketchRegionPoints();
        ShowSketchPlane();
        _view3D.SketchPlane = sketchPlane;
        _view3D.SetOrientation(_viewOrientation3D);
        DeleteSketchPoints();
    }

    private void ShowSketchPlane()
    {
        _view3D.ShowActiveWorkPlane();
    }

    private SketchPlane CreateHorisontalSketchPlane()
    {
        Plane plane = null;
        var elevation = GetWorkplaneHorisontalElevation();
        plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, elevation));
        return SketchPlane.Create(_document, plane);
    }

    private double GetWorkplaneHorisontalElevation()
    {
        // Starts from the top of all visible, allowed elements plus one unit. That value is then
        // clamped to a detail component and to the sketch-plane element.
        var maxElevation = GetMaxElevation();
        return GetWorkPlaneElevation(maxElevation);
    }

    private double GetWorkPlaneElevation(double defaultElevation)
    {
        var elevationByWorkPlaneComponent = GetWorkPlaneElevationByWorkPlaneComponent(defaultElevation);
        return UpdateWhileBelongElement(elevationByWorkPlaneComponent);
    }

    private double UpdateWhileBelongElement(double curentElevation)
    {
        if (!IsWorkplaneBelongsToComponent())
        {
            return curentElevation;
        }

        // Reads the element named by the view's sketch-plane parameter. Views whose parameter
        // holds InvalidElementId returned above.
        var workplaneElementId = _view3D.get_Parameter(BuiltInParameter.VIEWER_SKETCH_PLANE_NAME).AsElementId();
        var boundingBox = _document.GetElement(workplaneElementId).get_BoundingBox(_view3D);
        if (boundingBox == null)
        {
            return curentElevation;
        }

        var min = boundingBox.Min.Z;
        var max = boundingBox.Max.Z;
        // Keeps the elevation when it lies strictly inside the element's vertical extent;
        // otherwise it drops to just under the top. Example: min 0, max 5 and elevation 13 give
        // 4.99, while elevation 3 stays 3.
        if (curentElevation > min && curentElevation < max)
        {
            return curentElevation;
        }
        return max - 0.01;
    }

    private bool IsWorkplaneBelongsToComponent()
    {
        return !_view3D.get_Parameter(BuiltInParameter.VIEWER_SKETCH_PLANE_NAME).AsElementId().Equals(ElementId.InvalidElementId);
    }

    private double GetWorkPlaneElevationByWorkPlaneComponent(double defaultElevation)
    {
        // Applies only when a section box is active. Otherwise, or when no detail component is
        // found, the default passes through unchanged.
        if (!IsElementWorkPlaneInView())
        {
            return defaultElevation;
        }

        var curentElevation = GetRegionCoordinates();
        if (curentElevation == null)
        {
            return defaultElevation;
        }

        var min = curentElevation.Min.Z;
        var max = curentElevation.Max.Z;
        if (defaultElevation > min && defaultElevation < max)
        {
            return defaultElevation;
        }
        return max - 0.01;
    }

    private BoundingBoxXYZ GetRegionCoordinates()
    {
        // Takes the first detail component shown in the view. If there is none, it takes the first
        // one in the document that is hidden in this view.
        var element = new FilteredElementCollector(_document, _view3D.Id).OfCategory(BuiltInCategory.OST_DetailComponents).FirstOrDefault();
        if (element == null)
        {
            // FirstOrDefault can return null here, and then no box is returned.
            element = new FilteredElementCollector(_document).OfCategory(BuiltInCategory.OST_DetailComponents).Where(el => el.IsHidden(_view3D)).FirstOrDefault();
            if (element == null)
            {
                return null;
            }
            // The hidden component is unhidden long enough to read its box in this view. The
            // document is regenerated after unhiding and again after hiding it back.
            _view3D.UnhideElements(new List<ElementId>() { element.Id });
            element.Document.Regenerate();
            var boundingBoxXYZ = element.get_BoundingBox(_view3D);
            _view3D.HideElements(new List<ElementId>() { element.Id });
            element.Document.Regenerate();
            return boundingBoxXYZ;
        }
        return element.get_BoundingBox(_view3D);
    }

    private bool IsElementWorkPlaneInView()
    {
        return _view3D.IsSectionBoxActive;
    }

    private double GetMaxElevation()
    {
        return GetMaxElementZ();
    }

    private double GetMaxElementZ()
    {
        // Collects the view's non-type elements that pass the resolved selection filter and are
        // visible, merges their boxes and adds one to the top Z. Example: tops at 10 and 12 give
        // 13.
        return new FilteredElementCollector(_document, _view3D.Id).WhereElementIsNotElementType().Where(ServiceLocator.Resolve<ISelectionFilterFactory>().IsAllowed).Where(IsElementVisible).Select(GetElementBoundingBox).Where(bb => bb != null).Aggregate(MergeBoundingBoxes).Max.Z + 1;
    }

    private bool IsElementVisible(Element element)
    {
        // While temporary hide/isolate is on, every element counts as visible, because IsHidden is
        // not checked.
        return _view3D.IsInTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate) || !element.IsHidden(_view3D);
    }

    private BoundingBoxXYZ GetElementBoundingBox(Element element)
    {
        return element.get_BoundingBox(_view3D);
    }

    private BoundingBoxXYZ MergeBoundingBoxes(BoundingBoxXYZ bbox, BoundingBoxXYZ elementBBox)
    {
        // The first box in the sequence acts as the accumulator and is widened in place by each
        // later box.
        ExpandBounds(bbox, elementBBox);
        return bbox;
    }

    public void ExpandBounds(BoundingBoxXYZ bbox, XYZ point)
    {
        // Takes the minimum and maximum for each component. Example: box (0,0,0)-(1,1,1) with
        // point (2,-1,0.5) gives (0,-1,0)-(2,1,1).
        bbox.Min = new XYZ(Math.Min(bbox.Min.X, point.X), Math.Min(bbox.Min.Y, point.Y), Math.Min(bbox.Min.Z, point.Z));
        bbox.Max = new XYZ(Math.Max(bbox.Max.X, point.X), Math.Max(bbox.Max.Y, point.Y), Math.Max(bbox.Max.Z, point.Z));
    }

    public void ExpandBounds(BoundingBoxXYZ bbox, BoundingBoxXYZ elementBBox)
    {
        ExpandBounds(bbox, elementBBox.Min);
        ExpandBounds(bbox, elementBBox.Max);
    }

    private IList<ElementId> CreateSketchRegionPoints()
    {
        // Each point becomes Point geometry and then a shape through the resolved
        // IDirectShapeCreator. The ids are kept so that DeleteSketchPoints can remove the shapes.
        return GetSketchRegionPoints().Select(Autodesk.Revit.DB.Point.Create).Select(ServiceLocator.Resolve<IDirectShapeCreator>().CreateShape).ToList();
    }

    private IList<XYZ> GetSketchRegionPoints()
    {
        if (IsElementWorkPlaneInView())
        {
            return GetSketchRegionPointsFromDetailComponent();
        }
        return GetDefaultSketchRegionPoints();
    }

    private IList<XYZ> GetSketchRegionPointsFromDetailComponent()
    {
        var boundingBox = GetRegionCoordinates();
        if (boundingBox == null)
        {
            return GetDefaultSketchRegionPoints();
        }
        // The two points sit 0.1 inside the opposite corners, along the box diagonal. Example: min
        // (0,0,0) and max (3,4,0) give (0.06,0.08,0) and (2.94,3.92,0).
        var normalizeVector = (boundingBox.Max - boundingBox.Min).Normalize();
        return new List<XYZ>
        {
            boundingBox.Min + normalizeVector * 0.1,
            boundingBox.Max - normalizeVector * 0.1
        };
    }

    private IList<XYZ> GetDefaultSketchRegionPoints()
    {
        // Six points, one on each side of the origin along each axis, all the same distance from
        // it.
        return new List<XYZ>
        {
            new XYZ(0, 0, -29999),
            new XYZ(-29999, 0, 0),
            new XYZ(0, 29999, 0),
            new XYZ(29999, 0, 0),
            new XYZ(0, -29999, 0),
            new XYZ(0, 0, 29999),
        };
    }

    private void HideElementElevationSketchPointsInView()
    {
        if (_workPlaneElement == null)
        {
            return;
        }
        Parameter elementElevationParameter = _workPlaneElement.get_Parameter(BuiltInParameter.VIEWER_SKETCH_PLANE_ELEV);
        // The original value is kept so that ResetWorkplaneElementElevation can write it back. If
        // the parameter is missing, both steps do nothing and _elevation stays null.
        _elevation = elementElevationParameter?.AsDouble();
        elementElevationParameter?.Set(10_000_000_000D);
    }

    public void Reset()
    {
        // Restores the sketch plane held since construction, the saved overrides, the hidden work
        // plane and the element's elevation. Steps whose saved value is missing are skipped.
        ResetSketchPlane();
        ResetWorkplaneElementOverrideSettingsInView();
        _view3D.HideActiveWorkPlane();
        ResetWorkplaneElementElevation();
    }

    private void ResetSketchPlane()
    {
        _view3D.SketchPlane = _sketchPlane;
    }

    private void ResetWorkplaneElementElevation()
    {
        if (_elevation == null)
        {
            return;
        }
        if (_workPlaneElement == null)
        {
            return;
        }

        Parameter elementElevationParameter = _workPlaneElement.get_Parameter(BuiltInParameter.VIEWER_SKETCH_PLANE_ELEV);
        if (_elevation != null && elementElevationParameter != null)
        {
            elementElevationParameter.Set(_elevation.Value);
        }
    }

    private void ResetWorkplaneElementOverrideSettingsInView()
    {
        if (_workPlaneElement == null || _overrideGraphicSettings == null)
        {
            return;
        }

        // Overrides are written back only when the view accepts graphic overrides.
        if (!_view3D.AreGraphicsOverridesAllowed())
        {
            return;
        }
        _view3D.SetElementOverrides(_workPlaneElement.Id, _overrideGraphicSettings);
    }

    public void OverrideSettingsForWorkPlane()
    {
        if (_workPlaneElement == null)
        {
            return;
        }
        // Saves the current overrides before the resolved IRampEdgeVisualizer hides the element,
        // so that Reset can restore them.
        _overrideGraphicSettings = _view3D.GetElementOverrides(_workPlaneElement.Id);
        ServiceLocator.Resolve<IRampEdgeVisualizer>().HideElementInView(_workPlaneElement.Id, _view3D);
    }

    public void Hide()
    {
        _view3D.HideActiveWorkPlane();
    }

    public void ResetViewSettings()
    {
        var elementsToHide = GetElementsToHide();
        // Returns early on an empty list, so HideElements is only called with at least one id.
        if (!elementsToHide.Any())
        {
            return;
        }

        _view3D.HideElements(elementsToHide);
    }

    private IList<ElementId> GetElementsToHide()
    {
        // Every grid but the view's own work plane grid, if it has one, is selected. Only grids
        // that can be hidden and are still shown get selected.
        return new FilteredElementCollector(_document, _view3D.Id).OfCategory(BuiltInCategory.OST_IOSSketchGrid).Where(el => _workPlaneElement is null || !el.Id.Equals(_workPlaneElement.Id)).Where(el => el.CanBeHidden(_view3D)).Where(el => !el.IsHidden(_view3D)).Select(el => el.Id).ToList();
    }

    private Element FindElementInDependentElements()
    {
        // Looks up each dependent id in the document and keeps the first, or null when the view
        // has no dependent sketch grid.
        return _view3D.
                     GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_IOSSketchGrid)).
                     Select(_document.GetElement).
                     FirstOrDefault();
    }

    public void DeleteSketchPoints()
    {
        // Uses the ids stored by ReoreintView during Activate. An empty list deletes nothing.
        if (!_pointsElementIds.Any())
        {
            return;
        }
        _document.Delete(_pointsElementIds);
    }
}
