/*
 * Gives a section view temporary sketch planes and later restores it. The constructor records the
 * view's sketch plane and its first dependent OST_CLines element. Activate assigns a plane whose
 * normal is the view direction turned 45 degrees about Z. It then replaces that plane with one
 * facing the view through the crop-box origin, while temporary points exist and the work plane is
 * shown. Finally it sets that element's elevation to 10000 and marks itself activated. Reset
 * undoes these steps; overrides come back only if OverrideSettingsForWorkPlane ran first.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.SketchPlaneFactoriesNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// 2D-плоскости для сечений
/// </summary>
internal sealed class SectionSketchPlaneFactory : ISketchPlaneFactory
{
    /// <summary>
    /// Half of this, 29999, is the radius of both circles in CreateArcs and the half-length of the
    /// line built in GetCenter.
    /// </summary>
    private const double BIG = 59998d;
    private const double LineHalfLength = 100000d;
    private readonly ViewSection _section;
    private readonly Document _document;
    private readonly SketchPlane _oldSketchPlane;
    private readonly Element _plane;
    private IList<ElementId> _commonShapesIds;
    private double? _oldPlaneElevation;
    /// <summary>
    /// Set only by OverrideSettingsForWorkPlane; while it is null, RestorePlaneOverrides leaves the
    /// overrides alone.
    /// </summary>
    private OverrideGraphicSettings _oldOverrideGraphicSettingsForPlane;
    private bool _isActivated;
    public SectionSketchPlaneFactory(ViewSection section)
    {
        _section = section;
        _document = section.Document;
        _oldSketchPlane = section.SketchPlane;
        _plane = GetPlane((View)section);
        ActivateIsActivated(false);
    }

    private Element GetPlane(View section)
    {
        // Takes the first dependent OST_CLines element of the view, or null when there is none.
        return section.GetDependentElements(
            new ElementCategoryFilter(BuiltInCategory.OST_CLines))
            .Select(_document.GetElement)
            .FirstOrDefault();
    }

    public void Activate(double height)
    {
        // Order matters: the plane from UpdateSectionViewPlane is assigned first and then replaced
        // inside CreateDotsForPlane, and the elevation change and the flag come last.
        UpdateSectionViewPlane();
        CreateDotsForPlane();
        UpdateSectionPlaneElevation();
        ActivateIsActivated(true);
    }

    private void UpdateSectionPlaneElevation()
    {
        if (ReferenceEquals(_plane,null)) {
            return;
        }
        var oldElevation = _plane.get_Parameter(BuiltInParameter.DATUM_ELEVATION_PARAM);
        // The old elevation is saved before 10000 is written so Reset can restore it; without the
        // parameter, both steps are skipped and the saved value stays null.
        _oldPlaneElevation = oldElevation?.AsDouble();
        oldElevation?.Set(10000d);
    }

    private void CreateDotsForPlane()
    {
        // The plane is created first but assigned only after the temporary points exist and the
        // work plane is shown; the points are deleted right after.
        var shapesBuilder = CreateDottedShape();
        _commonShapesIds = CreatePoint();
        ShowPlane();
        _section.SketchPlane = shapesBuilder;
        DeletePoints();
    }

    private void DeletePoints()
    {
        if (!_commonShapesIds.Any()) {
            return;
        }
        _document.Delete(_commonShapesIds);
    }

    private void ShowPlane()
    {
        _section.ShowActiveWorkPlane();
    }

    private IList<ElementId> CreatePoint()
    {
        // Each position becomes a Point passed to
        // ServiceLocator.enq().__n88ba3b253f24b88ec050735a, and the ids it returns are kept for
        // DeletePoints.
        return CreateShapes()
            .Select(Point.Create)
            .Select(ServiceLocator.enq().__n88ba3b253f24b88ec050735a)
            .ToList();
    }

    private IList<XYZ> CreateShapes()
    {
        var lines = CreateLines();
        var arcs = CreateArcs();
        return lines.Concat(arcs).ToList();
    }

    private IList<XYZ> CreateArcs()
    {
        var center = GetCenter();
        var line1 = CreateLine(center, _section.RightDirection.Normalize());
        var line2 = CreateLine(center, _section.UpDirection.Normalize());
        // Both are full circles of radius 29999 about the world origin: arc1 lies in the XY plane,
        // and arc2 in the plane spanned by the normalized center and Z.
        var arc1 = Arc.Create(XYZ.Zero, BIG / 2, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
        var arc2 = Arc.Create(XYZ.Zero, BIG / 2, 0, 2 * Math.PI, center.Normalize(), XYZ.BasisZ);
        // line1 runs through the center along the right direction and line2 along the up
        // direction; only an Overlap result with a circle yields point positions.
        var points1 = CreateArcs(line1, arc1);
        var points2 = CreateArcs(line2, arc2);
        return points1.Concat(points2).ToList();
    }

    private IList<XYZ> CreateArcs(Line line, Arc arc)
    {
        var result = line.Intersect(arc, out var intResArray);
        if (!result.Equals(SetComparisonResult.Overlap)) {
            return new List<XYZ>();
        }
        return intResArray.Cast<IntersectionResult>().Select(i => i.XYZPoint).ToList();
    }

    private Line CreateLine(XYZ point, XYZ vec)
    {
        var pointStart = point - vec * LineHalfLength;
        var pointEnd = point + vec * LineHalfLength;
        return Line.CreateBound(pointStart, pointEnd);
    }

    private Line CreateLine(XYZ point)
    {
        var vec = _section.RightDirection.Normalize();
        var pointStart = point - vec * BIG / 2;
        var pointEnd = point + vec * BIG / 2;
        return Line.CreateBound(pointStart, pointEnd);
    }

    private XYZ GetCenter()
    {
        // The bounding-box origin is flattened to Z = 0, a 59998-long line along the right
        // direction is centered on it, and the world origin is projected onto that line. Example:
        // right direction X and origin (5, 3, 7) give a line along y = 3, so the center is (0, 3,
        // 0).
        var point = _section.get_BoundingBox(null).Transform.Origin;
        var pointCenter = new XYZ(point.X,point.Y,0);
        var vec = _section.RightDirection.Normalize();
        var pointStart = pointCenter - vec * BIG / 2;
        var pointEnd = pointStart + BIG / 2 * 2 * vec;
        var line = Line.CreateBound(pointStart, pointEnd);
        return line.Project(XYZ.Zero).XYZPoint;
    }

    private IList<XYZ> CreateLines()
    {
        // When the crop region is not shown, no crop-corner points are made and only circle
        // crossings are used.
        if (!IsCropBoxActive()) {
            IList<XYZ> points = new List<XYZ>();
            return points;
        }
        return CreateRectangleFromView();
    }

    private IList<XYZ> CreateRectangleFromView()
    {
        var cropBox = _section.CropBox;
        var min = cropBox.Min;
        var max = cropBox.Max;
        // The crop box corners are flattened to Z = 0 and mapped by the view's bounding-box
        // transform before filtering.
        var lt = new XYZ(min.X, min.Y, 0);
        var rb = new XYZ(max.X, max.Y, 0);
        var transform = _section.get_BoundingBox(null).Transform;
        var points = new List<XYZ>{rb, lt}.Select(transform.OfPoint);
        return points.Where(IsBetwen).ToList();
    }

    private bool IsBetwen(XYZ point)
    {
        var rightDir = _section.RightDirection;
        var upDir = _section.UpDirection;
        // A point is kept only when its components along the right and up directions are both no
        // greater than those of the crop-box origin.
        var projRight = _section.CropBox.Transform.Origin.DotProduct(rightDir);
        var projUp = _section.CropBox.Transform.Origin.DotProduct(upDir);

        return point.DotProduct(rightDir) <= projRight
               && point.DotProduct(upDir) <= projUp;
    }

    private bool IsCropBoxActive()
    {
        return _section.get_Parameter(BuiltInParameter.VIEWER_CROP_REGION_VISIBLE).AsInteger() == 1;
    }

    private SketchPlane CreateDottedShape()
    {
        var origin = GetOrigin();
        // The normal is the view direction, so this plane is parallel to the section's view plane.
        var plane = Plane.CreateByNormalAndOrigin(_section.ViewDirection, origin);
        return SketchPlane.Create(_document, plane);
    }

    private void UpdateSectionViewPlane()
    {
        var vecDir = CreateVectorForSkehPlane();
        var origin = GetOrigin();
        var plane = Plane.CreateByNormalAndOrigin(vecDir, origin);
        var oldPlane = SketchPlane.Create(_document, plane);
        _section.SketchPlane = oldPlane;
    }

    private XYZ GetOrigin()
    {
        return _section.CropBox.Transform.Origin;
    }


    private XYZ CreateVectorForSkehPlane()
    {
        // Rotates the view direction by π/4 about Z; for example, (1, 0, 0) becomes about (0.707,
        // 0.707, 0).
        var transform = Transform.CreateRotation(XYZ.BasisZ, Math.PI / 4);
        return transform.OfVector(_section.ViewDirection);
    }

    /// <summary>
    /// Skips restoring the old plane when the section had no sketch plane at construction. Order:
    /// old plane, overrides, hide work plane, elevation.
    /// </summary>
    public void Reset()
    {
        if (!ReferenceEquals(_oldSketchPlane, null)) {
            _section.SketchPlane = _oldSketchPlane;
        }
        RestorePlaneOverrides();
        _section.HideActiveWorkPlane();
        ResetSectionPlaneElevation();
    }
    private void ResetSectionPlaneElevation()
    {
        if (!_oldPlaneElevation.HasValue) {
            return;
        }
        if (ReferenceEquals(_plane,null)) {
            return;
        }
        var oldElevation = _plane.get_Parameter(BuiltInParameter.DATUM_ELEVATION_PARAM);
        if (_oldPlaneElevation.HasValue) {
            oldElevation?.Set(_oldPlaneElevation.Value);
        }
    }

    private void RestorePlaneOverrides()
    {
        if (ReferenceEquals(_plane,null)) {
            return;
        }
        if (!_section.AreGraphicsOverridesAllowed()) {
            return;
        }
        if (ReferenceEquals(_oldOverrideGraphicSettingsForPlane,null)) {
            return;
        }
        _section.SetElementOverrides(_plane.Id, _oldOverrideGraphicSettingsForPlane);
    }

    public void OverrideSettingsForWorkPlane()
    {
        if (ReferenceEquals(_plane,null)) {
            return;
        }
        // The current overrides are saved before the work-plane settings are applied, so
        // RestorePlaneOverrides can put them back on Reset.
        _oldOverrideGraphicSettingsForPlane = _section.GetElementOverrides(_plane.Id);
        ServiceLocator.enp().SetSettingsForWorkPlane(_plane.Id, _section);
    }

    public void Hide()
    {
        try {
            _section.HideActiveWorkPlane();
        }
        catch {
        }
    }

    public void ResetViewSettings()
    {
        // Hides in this section every visible, hideable OST_CLines element other than the
        // factory's own plane; HideElements is never called with an empty list.
        var idsPlaneForHide = CreateIdsPlaneForHide();
        if (!idsPlaneForHide.Any()) {
            return;
        }
        _section.HideElements(idsPlaneForHide);
    }

    private IList<ElementId> CreateIdsPlaneForHide()
    {
        return new FilteredElementCollector(_document, _section.Id)
            .OfCategory(BuiltInCategory.OST_CLines)
            .Where(IsNotRevitAddInTool)
            .Where(i=>i.CanBeHidden(_section))
            .Where(i=>!i.IsHidden(_section))
            .Select(i=>i.Id)
            .ToList();
    }

    private bool IsNotRevitAddInTool(Element element)
    {
        return ReferenceEquals(_plane, null) || !element.Id.Equals(_plane.Id);
    }

    public bool IsActivated => _isActivated;

    private void ActivateIsActivated(bool status)
    {
        _isActivated = status;
    }
}
