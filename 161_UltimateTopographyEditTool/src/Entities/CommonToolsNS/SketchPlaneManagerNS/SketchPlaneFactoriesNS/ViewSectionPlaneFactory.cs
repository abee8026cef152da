/*
 * Switches a section view to a sketch plane that faces the view direction at the crop box origin,
 * and later restores the view. Activation first assigns a plane with the view direction turned
 * half a turn about Z and sets the work plane grid offset to zero. It then creates temporary point
 * direct shapes, assigns the final plane, shows the active work plane and deletes the points. The
 * points sit at the crop box corners, when cropping is on, and where lines through the view cross
 * circles of radius 29999 around the model origin. Reset puts back the plane, grid offset and
 * graphic overrides saved earlier, then hides the work plane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.IoC;
using View = Autodesk.Revit.DB.View;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.SketchPlaneFactoriesNS;

internal class ViewSectionPlaneFactory : ISketchPlaneFactory
{
    private readonly ViewSection _view;
    private readonly Document _doc;
    /// <summary>
    /// Sketch plane the view had at construction; Reset puts it back only when it is not null.
    /// </summary>
    private readonly SketchPlane _iniSketchPlane;
    private readonly Element _workPlane;

    private IList<ElementId> _fakeElementIds;

    /// <summary>
    /// Stays null until SetNewStep reads the grid offset parameter, so SetIniStep restores only a
    /// value that was read.
    /// </summary>
    private double? _iniStep;
    /// <summary>
    /// Used both as half the length of each helper line and as the radius of each helper circle.
    /// </summary>
    private const double RevitMaxRadius = 29999;
    private const double WorkPlaneGridStep = 0;

    private OverrideGraphicSettings _savedSettings;

    public ViewSectionPlaneFactory(ViewSection view)
    {
        _view = view;
        _doc = view.Document;
        _workPlane = GetWorkPlane(view);
        _iniSketchPlane = view.SketchPlane;
        IsActivated = false;
    }

    /// <summary>
    /// Takes the first dependent element of the view in the construction lines category, or null if
    /// there is none; every later step that uses the work plane checks for null.
    /// </summary>
    private Element? GetWorkPlane(View view)
    {
        return view.GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_CLines))
            .Select(_doc.GetElement)
            .FirstOrDefault();
    }


    public bool IsActivated { get; private set; }

    public void Activate(double elevation)
    {
        // The reversed plane is assigned before the final one, so the view gets a plane change
        // even when its current plane already faces the view direction.
        SetFakePlane();

        IsActivated = true;

        SetNewStep();

        SetFinalPlane();
    }

    private void SetNewStep()
    {
        if (_workPlane is null) return;

        var stepParameter = _workPlane.get_Parameter(BuiltInParameter.WORKPLANE_GRID_OFFSET);

        _iniStep = stepParameter?.AsDouble();
        stepParameter?.Set(WorkPlaneGridStep);
    }

    private void SetFinalPlane()
    {
        var plane = CreateFinalPlane();

        // The points are created before the plane is assigned and deleted only after the work
        // plane is shown, so they exist while it is displayed.
        _fakeElementIds = CreateFakeElements();

        _view.SketchPlane = plane;

        ShowWorkPlane();

        DeleteFakeElements();
    }

    private void DeleteFakeElements()
    {
        if (!_fakeElementIds.Any()) return;

        _doc.Delete(_fakeElementIds);
    }

    private void ShowWorkPlane() => _view.ShowActiveWorkPlane();

    private IList<ElementId> CreateFakeElements()
    {
        var coords = GetCoords();
        var points = coords.Select(Point.Create);
        // Each point becomes its own direct shape, and the returned ids are the only record used
        // to delete them.
        var ids = points.Select(geomObject => 
            IoCContainer.DirectShapeCreator.Create(geomObject, false)).ToList();

        return ids;
    }


    private IList<XYZ> GetCoords()
    {
        var coordsOfCropBox = GetCropBoxCoordinates();
        var defaultCoords = GetDefaultCoords();

        return coordsOfCropBox.Concat(defaultCoords).ToList();
    }

    private IList<XYZ> GetCropBoxCoordinates()
    {
        if (!IsViewCrop()) return new List<XYZ>();

        return GetCoordsOfCropBox();
    }

    private IList<XYZ> GetDefaultCoords()
    {
        var viewOrigin = GetViewOrigin();

        var horLine = CreateLineByOriginAndDirection(viewOrigin, _view.RightDirection.Normalize());
        var horArc = Arc.Create(XYZ.Zero, RevitMaxRadius, 0, 2 * Math.PI,
            XYZ.BasisX, XYZ.BasisY);

        var verLine = CreateLineByOriginAndDirection(viewOrigin, _view.UpDirection.Normalize());
        // This circle lies in the vertical plane spanned by the origin direction (the right
        // direction for an origin at zero) and Z, so the vertical line through the view origin
        // meets it at the top and bottom limit.
        var verAxis = viewOrigin.IsZeroLength() ? _view.RightDirection.Normalize() : viewOrigin.Normalize();
        var verArc = Arc.Create(XYZ.Zero, RevitMaxRadius, 0, 2 * Math.PI,
            verAxis, XYZ.BasisZ);

        var horIntersections = GetIntersectionPoints(horLine, horArc);
        var verIntersections = GetIntersectionPoints(verLine, verArc);

        return horIntersections.Concat(verIntersections).ToList();
    }

    private IList<XYZ> GetIntersectionPoints(Line horLine, Arc horArc)
    {
        var result = horLine.Intersect(horArc, out var res);

        // A disjoint result gives no points; with a circle of radius 29999 this happens when the
        // view origin lies farther than 29999 from the model origin.
        if (!result.Equals(SetComparisonResult.Overlap)) return new List<XYZ>();

        return res.Cast<IntersectionResult>()
            .Select(s => s.XYZPoint)
            .ToList();
    }

    private Line CreateLineByOriginAndDirection(XYZ viewOrigin, XYZ direction)
    {
        // Gives a segment 59998 long centred on the view origin, so it reaches both crossings with
        // a circle of the same radius around the model origin.
        var start = viewOrigin - direction * RevitMaxRadius;
        var end = viewOrigin + direction * RevitMaxRadius;
        return Line.CreateBound(start, end);
    }

    private Line CreateHorLine(XYZ viewOrigin)
    {
        var rightVector = _view.RightDirection.Normalize();
        var start = viewOrigin - rightVector * RevitMaxRadius;
        var end = viewOrigin + rightVector * RevitMaxRadius;
        return Line.CreateBound(start, end);
    }

    /// <summary>
    /// Projects the model origin onto a flat line along the right direction; for an origin of
    /// (10,5,3) and right direction (1,0,0) the result is (0,5,0).
    /// </summary>
    private XYZ GetViewOrigin()
    {
        var origin = _view.get_BoundingBox(null).Transform.Origin;
        var viewStartPoint = new XYZ(origin.X, origin.Y, 0);
        var rightVector = _view.RightDirection.Normalize();
        var start = viewStartPoint - rightVector * RevitMaxRadius;
        var end = start + 2 * RevitMaxRadius * rightVector;
        return Line.CreateBound(start, end).Project(XYZ.Zero).XYZPoint;
    }

    private IList<XYZ> GetCoordsOfCropBox()
    {
        var cropBox = _view.CropBox;
        var cropMin = cropBox.Min;
        var cropMax = cropBox.Max;

        var point1 = new XYZ(cropMin.X, cropMin.Y, 0);
        var point2 = new XYZ(cropMax.X, cropMax.Y, 0);

        var transform = _view.get_BoundingBox(null).Transform;
        
        var coords = new List<XYZ>() { point1, point2 }
            .Select(transform.OfPoint);

        // Drops corners 89997 or more from the model origin.
        return coords.Where(x => x.GetLength() < 3 * RevitMaxRadius).ToList();
    }

    private bool IsViewCrop()
    {
        // Cropping counts as on only when the parameter value is exactly 1.
        return _view.get_Parameter(BuiltInParameter.VIEWER_CROP_REGION).AsInteger() == 1;
    }

    private SketchPlane CreateFinalPlane()
    {
        var origin = GetOrigin();
        var plane = Plane.CreateByNormalAndOrigin(_view.ViewDirection, origin);
        return SketchPlane.Create(_doc, plane);
    }

    private void SetFakePlane()
    {
        var normal = GetFakeNormal();

        var origin = GetOrigin();
        var plane = Plane.CreateByNormalAndOrigin(normal, origin);

        var sketchPlane = SketchPlane.Create(_doc,plane);
        _view.SketchPlane = sketchPlane;
    }

    private XYZ GetOrigin()
    {
        return _view.CropBox.Transform.Origin;
    }

    private XYZ GetFakeNormal()
    {
        // A half turn about Z negates X and Y and keeps Z, so a view direction of (0,1,0) gives
        // (0,-1,0).
        return Transform.CreateRotation(XYZ.BasisZ, Math.PI).OfVector(_view.ViewDirection);
    }

    public void Reset()
    {
        // Without a saved plane only the view's plane is left as it is; the rest is restored.
        if (_iniSketchPlane is not null) _view.SketchPlane = _iniSketchPlane;

        SetIniStep();

        // Overrides are restored only if OverrideSettingsForWorkPlane ran first and stored them.
        ResetOvverrideSettings();

        _view.HideActiveWorkPlane();
    }

    private void SetIniStep()
    {
        if (!_iniStep.HasValue) return;
        if (_workPlane is null) return;

        var stepParameter = _workPlane.get_Parameter(BuiltInParameter.WORKPLANE_GRID_OFFSET);

        // Not reached when no value was saved, because of the earlier return.
        if (_iniStep.HasValue)
        {
            stepParameter?.Set(_iniStep.Value);
        }
    }

    private void ResetOvverrideSettings()
    {
        if (_workPlane is null) return;
        if (!_view.AreGraphicsOverridesAllowed()) return;
        if (_savedSettings is null) return;
        
        _view.SetElementOverrides(_workPlane.Id, _savedSettings);
    }

    
    public void OverrideSettingsForWorkPlane()
    {
        if (_workPlane is null) return;

        // The current overrides are stored before new settings are applied, so Reset can restore
        // them.
        _savedSettings = _view.GetElementOverrides(_workPlane.Id);
        IoCContainer.InterfaceManager.SetSettingsForWorkPlane(_workPlane.Id, _view);
    }

    public void Hide()
    {
        // Any exception from hiding the work plane is swallowed, so this never throws.
        try
        {
            _view.HideActiveWorkPlane();
        }
        catch
        {
        }
    }

    public void ResetViewSettings()
    {
        var ids= GetWorkPlaneElements();
        if(!ids.Any()) return;
        _view.HideElements(ids);
    }

    private IList<ElementId> GetWorkPlaneElements()
    {
        if (_workPlane is null) return new List<ElementId>();

        // Gives at most the one work plane element, and only when it is in this view, can be
        // hidden there and is not hidden yet.
        var markedWorkPlanes = new FilteredElementCollector(_doc, _view.Id)
            .OfCategory(BuiltInCategory.OST_CLines)
            .Where(x =>
                x.Id.Equals(_workPlane.Id))
            .Where(x =>
                x.CanBeHidden(_view))
            .Where(x => 
                !x.IsHidden(_view))
            .Select(s => s.Id)
            .ToList();

        return markedWorkPlanes;
    }
}
