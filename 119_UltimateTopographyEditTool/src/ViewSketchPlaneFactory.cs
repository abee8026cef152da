/*
 * Swaps a section view's sketch plane for one built through the crop box origin, and puts the view
 * back afterwards. The constructor saves the view's current sketch plane and finds the sketch grid
 * that depends on the view. Activate first assigns a plane whose normal is the view direction
 * turned 45 degrees about Z. It then creates the final plane along the view direction, and adds
 * temporary DirectShape points around the view. Next it shows the work plane, assigns the new
 * plane and deletes those points, and finally zeroes the grid spacing. Reset puts back the saved
 * plane, the saved overrides and the saved grid spacing, and hides the work plane.
 */
using System;
using Autodesk.Revit.DB;
using System.Linq;
using System.Collections.Generic;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ViewSketchPlaneFactory : UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.SketchPlaneFactoriesNS.ISketchPlaneFactory
{
    private readonly ViewSection viewSection;
    private readonly Document document;
    /// <summary>
    /// The view's sketch plane at construction, which Reset assigns back.
    /// </summary>
    private readonly SketchPlane backupSketchPlane;
    /// <summary>
    /// The first OST_IOSSketchGrid element that depends on the view, or null; every method that
    /// uses it checks for null.
    /// </summary>
    private readonly Element workPlaneElement;
    /// <summary>
    /// Ids of the temporary point shapes that CreateWorkPlane creates and deletes once the plane is
    /// assigned.
    /// </summary>
    private IList<ElementId> _elementIds;
    /// <summary>
    /// Grid spacing saved before it was set to 0. It is null if nothing was hidden or the parameter
    /// was missing, in which case the restore does nothing.
    /// </summary>
    private double? _workplaneElementSize;
    /// <summary>
    /// Overrides captured by OverrideSettingsForWorkPlane; ResetCanvas reapplies them only when
    /// they were captured.
    /// </summary>
    private OverrideGraphicSettings _overrideGraphicSettings;
    private bool _isActivated;

    public ViewSketchPlaneFactory(ViewSection viewSection)
    {
        this.viewSection = viewSection;
        this.document = viewSection.Document;
        this.backupSketchPlane = viewSection.SketchPlane;

        this.workPlaneElement = FindElement(viewSection);
        SetActivated(false);
    }

    private Element FindElement(View view)
    {
        return view.GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_IOSSketchGrid))
            .Select(document.GetElement).FirstOrDefault();
    }

    /// <summary>
    /// CreateWorkPlane replaces the plane set by AdjustsCanvas within this same call, and the
    /// activated flag is set only after every step has returned.
    /// </summary>
    public void Activate(double baseHeight)
    {
        AdjustsCanvas();
        CreateWorkPlane();
        HideWorkPlaneElement();
        SetActivated(true);
    }

    private void HideWorkPlaneElement()
    {
        if (workPlaneElement == null)
        {
            return;
        }

        // Saves the spacing and then writes 0; RestoreWorkPlaneElement writes the saved value
        // back.
        var workPlaneSubElement = workPlaneElement.get_Parameter(BuiltInParameter.SKETCH_GRID_SPACING_PARAM);

        _workplaneElementSize = workPlaneSubElement?.AsDouble();
        workPlaneSubElement?.Set(0.0);
    }

    private void CreateWorkPlane()
    {
        // The points are created before the plane is assigned and deleted after it, so they exist
        // while ShowActiveWorkPlane and the SketchPlane assignment run.
        var newWorkPlane = UpdateCustomWorkPlane();
        _elementIds = GetReferently();
        DisplayCustomWorkPlane();
        viewSection.SketchPlane = newWorkPlane;
        DeleteReferently();
    }

    private void DeleteReferently()
    {
        // Delete is skipped for an empty list, which happens when no crop corner or intersection
        // point was found.
        if (!_elementIds.Any())
        {
            return;
        }

        document.Delete(_elementIds);
    }

    private void DisplayCustomWorkPlane()
    {
        viewSection.ShowActiveWorkPlane();
    }

    private IList<ElementId> GetReferently()
    {
        // Each point becomes its own DirectShape. ToList creates them all at once, so they exist
        // before the plane changes.
        return GetReferenceViewPlanePoints()
            .Select(Autodesk.Revit.DB.Point.Create)
            .Select(p => UltimateTopographyEditTool.IoC.IoCContainer.DirectShapeCreator.Create(new List<GeometryObject> { p }))
            .ToList();
    }

    private IList<XYZ> GetReferenceViewPlanePoints()
    {
        var points1 = GetCropBoxPoints();
        var points2 = GetBoundingPointForWorkPlane();
        
        return points1
            .Concat(points2)
            .ToList();
    }

    private IList<XYZ> GetCropBoxPoints()
    {
        // Crop corners are used only when VIEWER_CROP_REGION is 1; any other value gives no corner
        // points.
        if (IsNotRelativeToWorkPlane())
        {
            IList<XYZ> list = new List<XYZ>();
            return list;
        }

        return GetProjectedPointForWorkPlane();
    }

    private IList<XYZ> GetBoundingPointForWorkPlane()
    {
        // Lines through the origin point along the view's right and up directions are intersected
        // with circles of radius 29999 around the model origin. The right line meets a circle in
        // the XY plane, and the up line meets a circle spanned by the origin's direction and Z.
        var origin = GetBottomLeftPoint();
        var cropBoxXLine = CreateLongLine(origin, viewSection.RightDirection.Normalize());
        var cropBoxYLine = CreateLongLine(origin, viewSection.UpDirection.Normalize());
        var horizontalCircle = Arc.Create(XYZ.Zero, 29999, 0, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
        var verticalCircle = Arc.Create(XYZ.Zero, 29999, 0, 2 * Math.PI, origin.Normalize(), XYZ.BasisZ);

        var filteredSearchingPoints1 = IntersectLineWithArc(cropBoxXLine, horizontalCircle);
        var filteredSearchingPoints2 = IntersectLineWithArc(cropBoxYLine, verticalCircle);
        
        var filteredSearchingPoints = filteredSearchingPoints1
            .Concat(filteredSearchingPoints2)
            .ToList();

        return filteredSearchingPoints;
    }

    private IList<XYZ> IntersectLineWithArc(Line line, Arc arc)
    {
        return CurveIntersectionExtensions.IntersectCurves(line, arc);
    }

    private Line CreateLongLine(XYZ origin, XYZ direction)
    {
        // Example: origin (0,0,0) with direction (1,0,0) gives a line from (-100000,0,0) to
        // (100000,0,0), which crosses both sides of a 29999-radius circle centred there.
        var start = origin - direction * 100000;
        var end = origin + direction * 100000;
        return Line.CreateBound(start, end);
    }

    private XYZ GetBottomLeftPoint()
    {
        // Takes the origin of the view bounding box transform, flattened to Z=0, and builds a
        // 59998-long line centred on it along the right direction. It returns the point on that
        // line closest to (0,0,0), limited to the line's ends by Project.
        var boundingBox = viewSection.get_BoundingBox(null).Transform.Origin;
        var bottomLeftPoint = new XYZ(boundingBox.X, boundingBox.Y, 0);
        var cropBoxDirectionX = viewSection.RightDirection.Normalize();
        
        var origin = bottomLeftPoint - cropBoxDirectionX * 29999;
        
        var projectedPoint = Line.CreateBound(origin, origin + cropBoxDirectionX * (29999 * 2))
            .Project(XYZ.Zero)
            .XYZPoint;
        return projectedPoint;
    }

    private IList<XYZ> GetProjectedPointForWorkPlane()
    {
        // Drops crop box Min and Max to Z=0 in view coordinates, maps them to model coordinates
        // with the bounding box transform, and keeps those closer than 30000 to the origin, giving
        // zero to two points.
        var cropBox = viewSection.CropBox;
        var minPoint = cropBox.Min;
        var maxPoint = cropBox.Max;
        var minPoint2D = new XYZ(minPoint.X, minPoint.Y, 0);
        var maxPoint2D = new XYZ(maxPoint.X, maxPoint.Y, 0);
        var transform = viewSection.get_BoundingBox(null).Transform;
        var searchingPoints = new List<XYZ> { maxPoint2D, minPoint2D }.Select(transform.OfPoint);

        return searchingPoints
            .Where(p => p.DistanceTo(XYZ.Zero) < 30000)
            .ToList();
    }

    private bool IsNotRelativeToWorkPlane()
    {
        return viewSection.get_Parameter(BuiltInParameter.VIEWER_CROP_REGION).AsInteger() != 1;
    }

    private SketchPlane UpdateCustomWorkPlane()
    {
        var offset = GetNewSketchPlaneElevationOffsetView();
        // The normal is the view direction and the origin is the crop box transform origin.
        var plane = Plane.CreateByNormalAndOrigin(viewSection.ViewDirection, offset);
        return SketchPlane.Create(document, plane);
    }

    private void AdjustsCanvas()
    {
        // Example: view direction (1,0,0) turned 45 degrees about Z gives about (0.707,0.707,0) as
        // the normal of this intermediate plane.
        var rotationCal = GetNewSketchPlaneAngleTransformOffsetView();
        var offset = GetNewSketchPlaneElevationOffsetView();
        var plane = Plane.CreateByNormalAndOrigin(rotationCal, offset);
        var newSketchPlane = SketchPlane.Create(document, plane);
        viewSection.SketchPlane = newSketchPlane;
    }

    private XYZ GetNewSketchPlaneElevationOffsetView()
    {
        return viewSection.CropBox.Transform.Origin;
    }

    private XYZ GetNewSketchPlaneAngleTransformOffsetView()
    {
        return Transform.CreateRotation(XYZ.BasisZ, 45 * System.Math.PI / 180).OfVector(viewSection.ViewDirection);
    }

    public void Reset()
    {
        // Without a backup plane only the view's plane is left as it is; the rest is restored.
        if (backupSketchPlane != null)
        {
            viewSection.SketchPlane = backupSketchPlane;
        }
        ResetCanvas();
        viewSection.HideActiveWorkPlane();
        RestoreWorkPlaneElement();
    }

    private void RestoreWorkPlaneElement()
    {
        if (!_workplaneElementSize.HasValue) return;
        if (workPlaneElement == null)
        {
            return;
        }

        var workPlaneSubElement = workPlaneElement.get_Parameter(BuiltInParameter.SKETCH_GRID_SPACING_PARAM);
        if (_workplaneElementSize.HasValue)
            workPlaneSubElement?.Set(_workplaneElementSize.Value);
    }

    private void ResetCanvas()
    {
        if (workPlaneElement == null)
        {
            return;
        }

        // Overrides are written back only when the view allows them and
        // OverrideSettingsForWorkPlane has captured them.
        if (!viewSection.AreGraphicsOverridesAllowed())
        {
            return;
        }

        if (_overrideGraphicSettings == null)
        {
            return;
        }

        viewSection.SetElementOverrides(workPlaneElement.Id, _overrideGraphicSettings);
    }

    public void OverrideSettingsForWorkPlane()
    {
        if (workPlaneElement == null)
        {
            return;
        }

        // The current overrides are saved before the loader call, so that ResetCanvas can put them
        // back.
        _overrideGraphicSettings = viewSection.GetElementOverrides(workPlaneElement.Id);
        ServiceContainer.GetExternalEventHandlerAndDialogManagerLoader().SetSettingsForWorkPlane(workPlaneElement.Id, viewSection);
    }

    public void Hide()
    {
        // Any exception from HideActiveWorkPlane is swallowed, so Hide does not throw from that
        // call.
        try
        {
            viewSection.HideActiveWorkPlane();
        }
        catch
        {
            // ignored
        }
    }

    public void ResetViewSettings()
    {
        var elementIds = GetElementsToHideId();

        // HideElements is skipped when there is nothing to hide.
        if (!elementIds.Any())
        {
            return;
        }
        
        viewSection.HideElements(elementIds);
    }

    private IList<ElementId> GetElementsToHideId()
    {
        // Hides every other sketch grid still visible in the view; with no workPlaneElement none
        // is excluded.
        return new FilteredElementCollector(document, viewSection.Id).OfCategory(BuiltInCategory.OST_IOSSketchGrid)
            .Where(e => workPlaneElement == null || !e.Id.Equals(workPlaneElement.Id))
            .Where(e => e.CanBeHidden(viewSection))
            .Where(e => !e.IsHidden(viewSection))
            .Select(e => e.Id)
            .ToList();
    }

    public bool IsActivated => _isActivated;

    private void SetActivated(bool value)
    {
        _isActivated = value;
    }
}
