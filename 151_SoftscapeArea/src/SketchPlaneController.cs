/*
 * Temporarily replaces a 3D view's sketch plane so its work plane can be shown, then puts back
 * what it changed. The constructor captures the view's current sketch plane and the first
 * sketch-grid element that depends on the view. Activate sets a vertical plane through the origin,
 * then swaps in a horizontal plane at the captured plane's Z and shows the work plane. It also
 * stores the section box bottom offset and zeroes it. Reset restores the plane, the element
 * overrides and that offset, so it relies on Activate having run first. Calls that change the
 * document need an open Revit transaction.
 */
namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Linq;

using Autodesk.Revit.DB;

using SoftscapeArea.VelveRa.Entities.SketchPlaneManagerNS.SketchPlaneFactoriesNS;


internal sealed partial class SketchPlaneController : ISketchPlaneFactory
{
    // Поля
    private bool _isActived;
    private readonly View3D _view;
    private readonly Document _document;
    private ViewOrientation3D _prevViewOrientation;
    private System.Collections.Generic.IList<ElementId> _temporaryElementIds;
    private OverrideGraphicSettings _emptySettings;
    /// <summary>
    /// Captured once at construction; Reset assigns it back to the view, so the user's own plane
    /// returns whatever planes Activate created.
    /// </summary>
    private readonly SketchPlane _initialSketchPlane;

    /// <summary>
    /// Stays null until PrepareSectionBoxBottomOffset reads a parameter value; while null,
    /// ResetSectionBoxBottomOffset changes nothing.
    /// </summary>
    private double? _prevSectionBoxOffset;

    /// <summary>
    /// May be null when no sketch-grid element depends on the view; several methods then return
    /// early.
    /// </summary>
    private readonly Element _sectionBoxElement;


    // Конструктор
    public SketchPlaneController(View3D view)
    {
        _view = view;
        _document = view.Document;
        _initialSketchPlane = view.SketchPlane;
        // Must come after _document is assigned, because GetSectionBoxElement looks the element
        // ids up through _document.
        _sectionBoxElement = GetSectionBoxElement(view);

        SetActivated(false);
    }


    // Методы интерфейса ISketchPlaneFactory
    public void Activate(bool updateSketchPlane)
    {
        // The vertical plane made here is replaced later in UpdateRecoverySettings, so the view
        // does not keep it once Activate returns.
        CreateSketchPlane();
        UpdateRecoverySettings(updateSketchPlane);
        PrepareSectionBoxBottomOffset();
        SetActivated(true);
    }

    private void CreateSketchPlane()
    {
         Plane plane = Plane.CreateByNormalAndOrigin(
            GetPlaneNormal(), XYZ.Zero);

        SketchPlane sketchPlane = SketchPlane.Create(_document, plane);
        _view.SketchPlane = sketchPlane;
    }

    /// <summary>
    /// Falls back to BasisY only when the view looks along +X or -X. A direction such as (0.577,
    /// -0.577, -0.577) is neither, so the normal is BasisX.
    /// </summary>
    private XYZ GetPlaneNormal()
    {
        XYZ viewDirection = _view.ViewDirection.Normalize();

        return viewDirection.Equals(XYZ.BasisX)
            || viewDirection.Equals(XYZ.BasisX.Negate())
            ? XYZ.BasisY
            : XYZ.BasisX;
    }

    private void UpdateRecoverySettings(bool updateEditSketchPlane)
    {
        // The horizontal plane is built before the temporary elements exist, and it is assigned
        // only after the work plane has been shown.
        SketchPlane initialSketchPlane = GetTransformedSketchPlane(updateEditSketchPlane);

        _temporaryElementIds = CreateTemporaryElements();

        ShowWorkPlanes();

        // Swapping the plane after ShowWorkPlanes leaves the work plane shown on the horizontal
        // plane. The temporary elements are deleted only after the swap.
        _view.SketchPlane = initialSketchPlane;

        DeleteTemporaryElements();
    }

    private void ShowWorkPlanes()
    {
        _view.ShowActiveWorkPlane();
    }

    private SketchPlane GetTransformedSketchPlane(bool updateSketchPlane)
    {
        Plane plane = null;

        GetClippedSectionBoxZ(updateSketchPlane);

        // A horizontal plane through (0, 0, z), where z is the Z of the plane captured in the
        // constructor.
        plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ,
            new XYZ(0, 0, _initialSketchPlane.GetPlane().Origin.Z));

        return SketchPlane.Create(_document, plane);
    }

    private double GetClippedSectionBoxZ(bool updateSectionBoxOffsetParameter)
    {
        double sectionBoxZ = GetSectionBoxZ(updateSectionBoxOffsetParameter);

        return GetClippedSecionBoxOffset(sectionBoxZ);
    }

    /// <summary>
    /// The section-box clip runs first, then the crop-volume clip, so the second clip can override
    /// the first.
    /// </summary>
    private double GetClippedSecionBoxOffset(double value)
    {
        double clippedBellowOffset = ClipSectionBoxOffsetBellowIfExist(value);
        return ClipSectionBoxOffsetAboveIfExist(clippedBellowOffset);
    }

    /// <summary>
    /// A value strictly between the crop element's min and max Z is kept; otherwise it becomes just
    /// under the top.
    /// </summary>
    private double ClipSectionBoxOffsetAboveIfExist(double value)
    {
        if (!HasAboveMask())
            return value;

        ElementId aboveViewElementId = _view
            .get_Parameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP)
            .AsElementId();

        BoundingBoxXYZ aboveBoundingBox = _document.GetElement(aboveViewElementId).get_BoundingBox(_view);

        if (aboveBoundingBox == null)
            return value;

        double minZ = aboveBoundingBox.Min.Z;
        double maxZ = aboveBoundingBox.Max.Z;

        if (value > minZ && value < maxZ)
            return value;

        // Example: with minZ 0 and maxZ 10, a value of 10 is not strictly inside the range, so
        // 9.99 is returned.
        return maxZ - 0.01;
    }

    private bool HasAboveMask()
    {
        return !_view
            .get_Parameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP)
            .AsElementId()
            .Equals(ElementId.InvalidElementId);
    }

    private double ClipSectionBoxOffsetBellowIfExist(double value)
    {
        if (!IsSectionBoxActive())
            return value;

        BoundingBoxXYZ sectionBox = GetSectionBox();

        if (sectionBox == null)
            return value;

        // Min and Max are in the box's local frame; Transform maps them to model space so the Z
        // values compare with model heights.
        double minZ = sectionBox.Transform.OfPoint(sectionBox.Min).Z;
        double maxZ = sectionBox.Transform.OfPoint(sectionBox.Max).Z;

        if (value > minZ && value < maxZ)
            return value;

        return maxZ - 0.01;
    }

    /// <summary>
    /// Prefers a section box collected in this view. Otherwise it takes the first section box in
    /// the document that is hidden in the view.
    /// </summary>
    private BoundingBoxXYZ GetSectionBox()
    {
        Element sectionBox = new FilteredElementCollector(_document, _view.Id)
            .OfCategory(BuiltInCategory.OST_SectionBox)
            .FirstOrDefault();

        if (sectionBox == null)
        {
            sectionBox = new FilteredElementCollector(_document)
                .OfCategory(BuiltInCategory.OST_SectionBox)
                .Where(element => element.IsHidden(_view))
                .FirstOrDefault();

            // The box is unhidden and the document regenerated so its bounding box is read in the
            // visible state. It is then hidden and regenerated again to leave the view as it was.
            _view.UnhideElements(new System.Collections.Generic.List<ElementId>() { sectionBox.Id });
            sectionBox.Document.Regenerate();

            BoundingBoxXYZ result = sectionBox.get_BoundingBox(_view);
            _view.HideElements(new System.Collections.Generic.List<ElementId>() { sectionBox.Id });
            sectionBox.Document.Regenerate();

            return result;
        }

        return sectionBox.get_BoundingBox(_view);
    }

    private bool IsSectionBoxActive()
    {
        return _view.IsSectionBoxActive;
    }

    /// <summary>
    /// True selects the box's bottom Z, false its top Z.
    /// </summary>
    private double GetSectionBoxZ(bool updateSectionBoxOffsetParameter)
    {
        if (updateSectionBoxOffsetParameter)
            return GetSectionBoxBottomZ();

        return GetSectionBoxTopZ();
    }

    /// <summary>
    /// Grows the box in place, axis by axis. Example: Min (0,0,0), Max (1,1,1) and point (2,-1,0.5)
    /// give Min (0,-1,0) and Max (2,1,1).
    /// </summary>
    public void ExpandBoundsToPoint(BoundingBoxXYZ sourceBoundingBoxXYZ, XYZ xyz)
    {
        sourceBoundingBoxXYZ.Min = new XYZ(
            Math.Min(sourceBoundingBoxXYZ.Min.X, xyz.X),
            Math.Min(sourceBoundingBoxXYZ.Min.Y, xyz.Y),
            Math.Min(sourceBoundingBoxXYZ.Min.Z, xyz.Z));

        sourceBoundingBoxXYZ.Max = new XYZ(
            Math.Max(sourceBoundingBoxXYZ.Max.X, xyz.X),
            Math.Max(sourceBoundingBoxXYZ.Max.Y, xyz.Y),
            Math.Max(sourceBoundingBoxXYZ.Max.Z, xyz.Z));
    }

    /// <summary>
    /// Expanding to both corners of the source box covers the whole source box.
    /// </summary>
    public void ExpandBoundsToBox(BoundingBoxXYZ bBoxDest, BoundingBoxXYZ bBoxSrc)
    {
        ExpandBoundsToPoint(bBoxDest, bBoxSrc.Min);
        ExpandBoundsToPoint(bBoxDest, bBoxSrc.Max);
    }

    private System.Collections.Generic.IList<XYZ> GetVisibilityPoints()
    {
        if (!IsSectionBoxActive())
            return GetBigPolygonPoints();

        return GetSectionBoxVisibilityPoints();
    }

    /// <summary>
    /// Pulls both corners 0.1 toward each other along the diagonal, so the points lie just inside
    /// the box, then maps them to model space.
    /// </summary>
    private System.Collections.Generic.IList<XYZ> GetSectionBoxVisibilityPoints()
    {
        BoundingBoxXYZ boundingBox = GetSectionBox();
        XYZ boundingBoxDirection = (boundingBox.Max - boundingBox.Min).Normalize();

        return new[] {
            boundingBox.Min + boundingBoxDirection * 0.1,
            boundingBox.Max - boundingBoxDirection * 0.1
        }
        .Select(point => boundingBox.Transform.OfPoint(point))
        .ToList();
    }

    /// <summary>
    /// Six points, one at each end of the three axes, all at the same distance from the origin.
    /// </summary>
    private System.Collections.Generic.IList<XYZ> GetBigPolygonPoints()
    {
        int coordinateValue = GetBigPolygonCoordinateValue();

        return new System.Collections.Generic.List<XYZ>
      {
        new XYZ(0, 0, -coordinateValue),
        new XYZ(-coordinateValue, 0, 0),
        new XYZ(0, coordinateValue, 0),
        new XYZ(coordinateValue, 0, 0),
        new XYZ(0, -coordinateValue, 0),
        new XYZ(0, 0, coordinateValue)
      };
    }

    private static int GetBigPolygonCoordinateValue()
    {
        return 29999;
    }

    /// <summary>
    /// The old value is stored before it is overwritten with 0, so Reset can write it back.
    /// </summary>
    private void PrepareSectionBoxBottomOffset()
    {
        if (_sectionBoxElement == null)
            return;

        Parameter parameter = _sectionBoxElement.get_Parameter(
            BuiltInParameter.BOX_OPTION_SECTION_BOX_BOTTOM_OFFSET);

        _prevSectionBoxOffset = parameter == null
            ? null
            : parameter.AsDouble();

        if (parameter != null)
            parameter.Set(0.0);
    }

    /// <summary>
    /// Restores the sketch plane first, then overrides, then hides the work plane, then restores
    /// the stored bottom offset.
    /// </summary>
    public void Reset()
    {
        ResetSketchPlane();
        ResetElementOverrides();

        _view.HideActiveWorkPlane();

        ResetSectionBoxBottomOffset();
    }

    private void ResetSketchPlane()
    {
        _view.SketchPlane = _initialSketchPlane;
    }

    private void ResetSectionBoxBottomOffset()
    {
        if (!_prevSectionBoxOffset.HasValue)
            return;

        if (_sectionBoxElement == null)
            return;

        Parameter parameter = _sectionBoxElement.get_Parameter(
            BuiltInParameter.BOX_OPTION_SECTION_BOX_BOTTOM_OFFSET);

        if (_prevSectionBoxOffset.HasValue && parameter != null)
            parameter.Set(_prevSectionBoxOffset.Value);
    }

    private void ResetElementOverrides()
    {
        if (_sectionBoxElement == null)
            return;

        if (!_view.AreGraphicsOverridesAllowed())
            return;

        // Replaces any graphics overrides on the tracked element with the settings held in
        // _emptySettings.
        _view.SetElementOverrides(_sectionBoxElement.Id, _emptySettings);
    }

    public void Hide()
    {
        _view.HideActiveWorkPlane();
    }

    /// <summary>
    /// Hides the view's sketch-grid elements other than the tracked one, taking only those that can
    /// be hidden and are still visible. The call is skipped when none qualify.
    /// </summary>
    public void ResetViewSettings()
    {
        System.Collections.Generic.IList<ElementId> elementIds = GetHiddenElementIds();

        if (!elementIds.Any())
            return;

        _view.HideElements(elementIds);
    }

    private System.Collections.Generic.IList<ElementId> GetHiddenElementIds()
    {
        return new FilteredElementCollector(_document, _view.Id)
            .OfCategory(BuiltInCategory.OST_IOSSketchGrid)
            .Where(element => (_sectionBoxElement == null || !element.Id.Equals(_sectionBoxElement.Id))
                && element.CanBeHidden(_view)
                && !element.IsHidden(_view))
            .Select(element => element.Id)
            .ToList();
    }

    // Свойства интерфейса ISketchPlaneFactory
    public bool IsActivated => _isActived;

    // Приватные методы класса
    private void SetActivated(bool value)
    {
        _isActived = value;
    }

    /// <summary>
    /// Returns null when the view has no dependent element in the sketch-grid category.
    /// </summary>
    private Element GetSectionBoxElement(Autodesk.Revit.DB.View view)
    {
        return view
           .GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_IOSSketchGrid))
           .Select(elementId => _document.GetElement(elementId))
           .FirstOrDefault();
    }

    /// <summary>
    /// Reads the id list stored during Activate and deletes every listed element in one call.
    /// </summary>
    public void DeleteTemporaryElements()
    {
        if (!_temporaryElementIds.Any())
            return;

        _document.Delete(_temporaryElementIds);
    }
}
