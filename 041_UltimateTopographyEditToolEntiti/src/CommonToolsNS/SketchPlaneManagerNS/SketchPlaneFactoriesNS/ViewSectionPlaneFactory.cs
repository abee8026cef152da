/*
 * Sets a section view's sketch plane, records the view's construction-line work plane element, and
 * places point shapes around the view, then undoes those settings on reset. Activate first assigns
 * a helper plane tilted 45 degrees about Z and sets the work plane's length parameter to zero,
 * saving the old value. It then assigns the final plane, which faces the view direction, and
 * replaces earlier point shapes with new ones. Those points are crop box corners and line–arc
 * intersections near the view origin. Reset restores the saved plane, length value and graphic
 * overrides, and OverrideSettingsForWorkPlane must run first for the overrides to come back. Each
 * Document change needs an open Revit transaction.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.SketchPlaneFactoriesNS;

internal class ViewSectionPlaneFactory : ISketchPlaneFactory
{
    private readonly ViewSection _view;
    private readonly Document _doc;
    private readonly SketchPlane _iniSketchPlane;
    private readonly Element _workPlane;
    /// <summary>
    /// Ids of the point shapes made by the last SetFinalPlane; they are deleted before the next set
    /// is made.
    /// </summary>
    private IList<ElementId>? _fakeElementIds;
    /// <summary>
    /// Length parameter value read by SetNewStep; it stays null if there is no work plane element,
    /// and then SetIniStep restores nothing.
    /// </summary>
    private double? _iniStep;
    /// <summary>
    /// Half-length of the helper lines, radius of the helper arcs, and the distance limit for crop
    /// box points.
    /// </summary>
    private const double RevitMaxRadius = 29999.0;
    private const double WorkPlaneGridStep = 0.0;
    private OverrideGraphicSettings? _savedSettings;

    public ViewSectionPlaneFactory(ViewSection view)
    {
        _view = view;
        _doc = view.Document;
        _iniSketchPlane = view.SketchPlane;
        // The first OST_CLines element depending on the view; may be null, and every method that
        // uses it checks for that first.
        _workPlane = GetWorkPlane(view);
    }

    private Element? GetWorkPlane(View view)
    {
        return view.GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_CLines))
            .Select(_doc.GetElement)
            .FirstOrDefault();
    }

    public void Activate(double elevation)
    {
        SetFakePlane();
        SetNewStep();
        IsActivated = true;
        SetFinalPlane();
    }

    private void SetNewStep()
    {
        if (_workPlane is null)
        {
            return;
        }

        // The old value is saved before it is overwritten, so Reset can put it back.
        Parameter? param = _workPlane.get_Parameter(BuiltInParameter.INSTANCE_LINE_LENGTH_PARAM);
        _iniStep = param?.AsDouble();

        if (param is not null)
        {
            param.Set(WorkPlaneGridStep);
        }
    }

    private void SetFinalPlane()
    {
        SketchPlane sketchPlane = CreateFinalPlane();

        // The old points are deleted before the new ones are made, so repeated calls do not pile
        // up shapes.
        DeleteFakeElements();
        _view.SketchPlane = sketchPlane;
        ShowWorkPlane();
        _fakeElementIds = CreateFakeElements();
    }

    private void DeleteFakeElements()
    {
        if (!(_fakeElementIds?.Any() ?? false))
        {
            return;
        }

        _doc.Delete(_fakeElementIds);
    }

    private void ShowWorkPlane()
    {
        _view.ShowActiveWorkPlane();
    }

    private IList<ElementId> CreateFakeElements()
    {
        return GetCoords()
            .Select(Point.Create)
            .Select(geomObject => IoCContainer.DirectShapeCreator.Create(geomObject, false))
            .ToList();
    }

    private IList<XYZ> GetCoords()
    {
        IList<XYZ> cropBoxCoordinates = GetCropBoxCoordinates();
        IList<XYZ> defaultCoords = GetDefaultCoords();

        return cropBoxCoordinates.Concat(defaultCoords).ToList();
    }

    private IList<XYZ> GetCropBoxCoordinates()
    {
        if (!IsViewCrop())
        {
            return new List<XYZ>();
        }

        return GetCoordsOfCropBox();
    }

    private IList<XYZ> GetDefaultCoords()
    {
        XYZ viewOrigin = GetViewOrigin();

        // Both lines run RevitMaxRadius each way from the origin. For example, with origin
        // (0,5,0), right (1,0,0) and up (0,0,1), the horizontal line lies on y=5 and meets the
        // upper half circle in the XY plane at x=±sqrt(R²−25).
        Line verDownLine = CreateLineByOriginAndDirection(viewOrigin,
            _view.UpDirection.Normalize());
        Line horLine = CreateLineByOriginAndDirection(viewOrigin,
            _view.RightDirection.Normalize());
        // A zero origin cannot be normalized, so the right direction is used instead. The origin
        // has z=0, which keeps this axis perpendicular to BasisZ, as Arc.Create needs for its two
        // axes.
        XYZ verAxis = viewOrigin.IsZeroLength() ? _view.RightDirection.Normalize() : viewOrigin.Normalize();
        // Half circle over the angles 0 to π, so its points all have z≥0. In the example, the
        // vertical line at (0,5) meets it once, at z=sqrt(R²−25).
        Arc verArc = Arc.Create(XYZ.Zero, RevitMaxRadius, 0, Math.PI, verAxis, XYZ.BasisZ);
        Arc horArc = Arc.Create(XYZ.Zero, RevitMaxRadius, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);

        IList<XYZ> coords1 = GetIntersectionPoints(horLine, horArc);
        IList<XYZ> coords2 = GetIntersectionPoints(verDownLine, verArc);

        var resultCoords = coords1.Concat(coords2).ToList();

        return resultCoords;
    }

    private IList<XYZ> GetIntersectionPoints(Line horLine, Arc horArc)
    {
        SetComparisonResult result = horLine.Intersect(horArc, out IntersectionResultArray array);

        // Any result other than Overlap, including a miss, gives no points.
        if (!result.Equals(SetComparisonResult.Overlap))
        {
            return new List<XYZ>();
        }

        return array.Cast<IntersectionResult>()
            .Select(s => s.XYZPoint)
            .ToList();
    }

    private Line CreateLineByOriginAndDirection(XYZ viewOrigin, XYZ direction)
    {
        XYZ start = viewOrigin - (direction * RevitMaxRadius);
        XYZ end = viewOrigin + (direction * RevitMaxRadius);

        return Line.CreateBound(start, end);
    }

    private Line CreateHorLine(XYZ viewOrigin)
    {
        XYZ direction = _view.RightDirection.Normalize();
        XYZ start = viewOrigin - (direction * RevitMaxRadius);
        XYZ end = viewOrigin + (direction * RevitMaxRadius);

        return Line.CreateBound(start, end);
    }

    private XYZ GetViewOrigin()
    {
        // Flattens the view box origin to z=0 and runs a line along the right direction through
        // it. The point returned is the point on that line closest to the world origin. For
        // example, origin (10,5,3) with right (1,0,0) gives (0,5,0).
        XYZ origin = _view.get_BoundingBox(null).Transform.Origin;
        XYZ planeOrigin = new(origin.X, origin.Y, 0);
        XYZ viewRight = _view.RightDirection.Normalize();

        XYZ start = planeOrigin - viewRight * RevitMaxRadius;
        XYZ end = start + RevitMaxRadius * 2 * viewRight;

        Line line = Line.CreateBound(start, end);

        XYZ origin2 = line.Project(XYZ.Zero).XYZPoint;

        return origin2;
    }

    private IList<XYZ> GetCoordsOfCropBox()
    {
        BoundingBoxXYZ cropBox = _view.CropBox;
        XYZ minPoint = cropBox.Min;
        XYZ maxPoint = cropBox.Max;
        Transform transform = _view.get_BoundingBox(null).Transform;

        // Z is dropped before the corners go through the view transform, so the points lie at the
        // view-plane depth of the box transform.
        XYZ targetMaxPoint = new(maxPoint.X, maxPoint.Y, 0);
        XYZ targetMinPoint = new(minPoint.X, minPoint.Y, 0);

        return new List<XYZ> { targetMaxPoint, targetMinPoint }
            .Select(transform.OfPoint)
            .Where(x => x.GetLength() < RevitMaxRadius)
            .ToList();
    }

    private bool IsViewCrop()
    {
        // A crop region value of 1 means the crop is on; with any other value no crop box points
        // are added.
        return _view.get_Parameter(BuiltInParameter.VIEWER_CROP_REGION).AsInteger() == 1;
    }

    private SketchPlane CreateFinalPlane()
    {
        XYZ origin = GetOrigin();
        // Same origin as the helper plane, but the normal is the view direction itself.
        Plane plane = Plane.CreateByNormalAndOrigin(_view.ViewDirection, origin);

        return SketchPlane.Create(_doc, plane);
    }

    private void SetFakePlane()
    {
        XYZ normal = GetFakeNormal();
        XYZ origin = GetOrigin();

        Plane plane = Plane.CreateByNormalAndOrigin(normal, origin);
        SketchPlane sketchPlane = SketchPlane.Create(_doc, plane);

        _view.SketchPlane = sketchPlane;
    }

    private XYZ GetOrigin()
    {
        return _view.CropBox.Transform.Origin;
    }

    private XYZ GetFakeNormal()
    {
        // The helper normal is the view direction turned 45 degrees about Z. It is always
        // different from the final normal unless the view direction is vertical.
        Transform rotation = Transform.CreateRotation(XYZ.BasisZ, 45 * Math.PI / 180);

        return rotation.OfVector(_view.ViewDirection);
    }

    public void Reset()
    {
        // With no original plane only the view's plane is left as it is; the rest is restored.
        if (_iniSketchPlane is not null)
        {
            _view.SketchPlane = _iniSketchPlane;
        }

        _view.HideActiveWorkPlane();
        ResetOvverrideSettings();
        SetIniStep();
    }

    private void SetIniStep()
    {
        if (!_iniStep.HasValue)
        {
            return;
        }

        if (_workPlane is null)
        {
            return;
        }

        // Set back only when a value was saved and the parameter exists.
        Parameter? param = _workPlane.get_Parameter(BuiltInParameter.INSTANCE_LINE_LENGTH_PARAM);

        if (_iniStep.HasValue)
        {
            if (param is not null)
            {
                param.Set(_iniStep.Value);
            }
        }
    }

    private void ResetOvverrideSettings()
    {
        if (_workPlane is null)
        {
            return;
        }

        if (!_view.AreGraphicsOverridesAllowed())
        {
            return;
        }

        // Nothing was saved unless OverrideSettingsForWorkPlane ran earlier.
        if (_savedSettings is null)
        {
            return;
        }

        _view.SetElementOverrides(_workPlane.Id, _savedSettings);
    }

    public void OverrideSettingsForWorkPlane()
    {
        if (_workPlane is null)
        {
            return;
        }

        // The current overrides are kept before the interface manager changes them, so
        // ResetOvverrideSettings can restore them.
        _savedSettings = _view.GetElementOverrides(_workPlane.Id);

        IoCContainer.InterfaceManager.SetSettingsForWorkPlane(_workPlane.Id, _view);
    }

    public void Hide()
    {
        // Any exception from hiding the work plane is swallowed, and the method just returns.
        try
        {
            _view.HideActiveWorkPlane();
        }
        catch
        {
            return;
        }
    }

    public void ResetViewSettings()
    {
        // Every construction-line element in the view except the stored work plane, limited to
        // those that can be hidden and are still visible.
        ICollection<ElementId> ids = GetWorkPlaneElements();

        if (!ids.Any())
        {
            return;
        }

        _view.HideElements(ids);
    }

    private IList<ElementId> GetWorkPlaneElements()
    {
        return new FilteredElementCollector(_doc, _view.Id)
            .OfCategory(BuiltInCategory.OST_CLines)
            .Where(x => _workPlane is null || !x.Id.Equals(_workPlane.Id))
            .Where(x => x.CanBeHidden(_view))
            .Where(x => !x.IsHidden(_view))
            .Select(s => s.Id)
            .ToList();
    }

    /// <summary>
    /// Set by Activate just before the final plane is assigned; nothing in this class sets it back
    /// to false.
    /// </summary>
    public bool IsActivated { get; private set; }
}
