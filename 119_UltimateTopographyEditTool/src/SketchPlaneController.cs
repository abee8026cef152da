/*
 * Manages the active work plane of a 3D view while the tool sketches on topography. The
 * constructor records the view's sketch plane and the work plane element tied to the view.
 * Activate sets a vertical plane under a top-down orientation, then replaces it with a horizontal
 * plane at a computed height while temporary points briefly exist. It then zeroes the work plane
 * element's offset parameter and marks the controller active. Reset undoes these steps from the
 * recorded values, and the recorded overrides are restored only if OverrideSettingsForWorkPlane
 * ran before Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.SketchPlaneFactoriesNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.XYZComparerNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class SketchPlaneController : ISketchPlaneFactory
{
    /// <summary>
    /// These are raw enum values: the view parameter is read as an element id, the work plane
    /// parameter is read and written as a double, and the category selects work plane elements for
    /// lookup and hiding.
    /// </summary>
    private const BuiltInParameter ViewBoundElementParameter = (BuiltInParameter)(-1012202);
    private const BuiltInParameter WorkPlaneOffsetParameter = (BuiltInParameter)(-1013000);
    private const BuiltInCategory WorkPlaneCategory = (BuiltInCategory)(-2000055);

    private readonly View3D _View3D;
    private readonly Document _Document;
    private ViewOrientation3D _ViewOrientation3D;
    /// <summary>
    /// Holds ids built from the temporary points; they are deleted at the end of the same
    /// SetWorkPlaneOffset call.
    /// </summary>
    private IList<ElementId> _TemporaryPointsIdentifierCollection;
    private readonly SketchPlane _SavedSketchPlane;
    private OverrideGraphicSettings _OverrideGraphicSettings;
    /// <summary>
    /// Holds the work plane offset from before Activate set it to zero; it is null when there was
    /// no work plane or no such parameter, and then nothing is written back.
    /// </summary>
    private double? _WorkPlaneParameterValue;
    /// <summary>
    /// Holds the first element of the work plane category that depends on the view, or null; every
    /// method that uses it checks for null.
    /// </summary>
    private readonly Element _WorkPlane;
    private bool _IsActivated;


    public SketchPlaneController(View3D View3D)
    {
        _View3D = View3D;
        _Document = View3D.Document;
        _SavedSketchPlane = View3D.SketchPlane;
        _WorkPlane = GetWorkPlaneInView(View3D);
        SetActivated(false);
    }

    /// <summary>
    /// IsActivated becomes true only after all these steps succeed, so an exception part way leaves
    /// it false.
    /// </summary>
    public void Activate(double _WorkPlaneOffset)
    {
        CreateFirstSketchPlane();
        SetWorkPlaneOffset(_WorkPlaneOffset);
        SetWorkPlaneOffsetParameter();
        SetActivated(true);
    }

    private void CreateFirstSketchPlane()
    {
        var _Plane = Plane.CreateByNormalAndOrigin(GetPlaneNormal(), XYZ.Zero);
        var _SketchPlane = SketchPlane.Create(_Document, _Plane);
        SaveViewOrientation();
        _View3D.SketchPlane = _SketchPlane;
    }

    private XYZ GetPlaneNormal()
    {
        // A direction equal to BasisX or its negation picks BasisY, so the normal never lies along
        // the view direction; any other direction picks BasisX.
        var ViewDirection = _View3D.ViewDirection.Normalize();
        if (!ViewDirection.Equals(XYZ.BasisX) && !ViewDirection.Equals(XYZ.BasisX.Negate()))
            return XYZ.BasisX;
        return XYZ.BasisY;
    }

    private void SaveViewOrientation()
    {
        _ViewOrientation3D = _View3D.GetOrientation();
        // A locked view keeps its orientation; otherwise it is turned to look straight down
        // negative Z from the same eye position, with Y as up.
        if (_View3D.IsLocked)
            return;
        _View3D.SetOrientation(
    new ViewOrientation3D(_ViewOrientation3D.EyePosition, XYZ.BasisY, XYZ.BasisZ.Negate())
          );
    }

    private void SetWorkPlaneOffset(double _WorkPlaneOffset)
    {
        // The temporary points exist only from here until DeleteTemporaryElements at the end,
        // while the work plane is shown and the horizontal plane assigned.
        var SketchPlane = GetSketchPlane(_WorkPlaneOffset);
        _TemporaryPointsIdentifierCollection = GetTemporaryPointIndentifierCollection();
        SelectTemporaryPoints();
        _View3D.SketchPlane = SketchPlane;
        if (!_View3D.IsLocked)
            _View3D.SetOrientation(_ViewOrientation3D);
        DeleteTemporaryElements();
    }

    private void SelectTemporaryPoints()
    {
        _View3D.ShowActiveWorkPlane();
    }

    private SketchPlane GetSketchPlane(double _WorkPlaneOffset)
    {
        // In InsertMidPoints or SlopePath mode the caller's offset is used as given; in any other
        // mode it is ignored and the height is computed from the elements in the view.
        var offset = (ServiceContainer.GetActiveUIDocument().MainMode == MainMode.InsertMidPoints
                                         || ServiceContainer.GetActiveUIDocument().MainMode == MainMode.SlopePath)
                       ? _WorkPlaneOffset
                       : GetCorrectOffset();
        var correctZValue = ClampZValue(offset);
        var plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, correctZValue));
        return SketchPlane.Create(_Document, plane);
    }

    /// <summary>
    /// Limits Z to the range -29999 to 29999; for example 31000 becomes 29999 and -40000 becomes
    /// -29999.
    /// </summary>
    private double ClampZValue(double offset)
    {
        if (offset > 29999d)
            return 29999d;
        if (offset < -29999d)
            return -29999d;
        return offset;
    }

    private double GetCorrectOffset()
    {
        var BasedOnElementOffset = GetSketchPlaneZCoordinateResult();
        return GetBasedOnElementOffset(BasedOnElementOffset);
    }

    /// <summary>
    /// Applies the same rule as ClipOffsetToSectionBox, but against the box in this view of the
    /// element whose id the view parameter holds; with no id or no box, the value is kept.
    /// </summary>
    private double BringOffsetClosestToBaseElement(double BasedOnElementOffset)
    {
        if (!IsWorkPlaneParameterModified())
            return BasedOnElementOffset;
        var ElementId = _View3D.get_Parameter(ViewBoundElementParameter).AsElementId();
        var Bbox = _Document.GetElement(ElementId).get_BoundingBox(_View3D);
        if (Bbox is null)
            return BasedOnElementOffset;
        var Zmin = Bbox.Min.Z;
        var Zmax = Bbox.Max.Z;
        if (BasedOnElementOffset > Zmin && BasedOnElementOffset < Zmax)
            return BasedOnElementOffset;
        return Zmax - 0.01;
    }

    private bool IsWorkPlaneParameterModified()
    {
        var ElementId = _View3D.get_Parameter(ViewBoundElementParameter).AsElementId();
        return !ElementId.Equals(ElementId.InvalidElementId);
    }

    private double GetBasedOnElementOffset(double Offset)
    {
        var ValueAfterSectionBoxClip = ClipOffsetToSectionBox(Offset);
        return BringOffsetClosestToBaseElement(ValueAfterSectionBoxClip);
    }

    /// <summary>
    /// With a section box active, the offset is kept only if it lies strictly between the
    /// transformed Z values of Min and Max; otherwise it becomes 0.01 below the top, even when it
    /// was below the bottom. Example: for box Z 0 to 10, an offset of 12 or -3 gives 9.99.
    /// </summary>
    private double ClipOffsetToSectionBox(double Offset)
    {
        if (!IsCropBoxActive())
            return Offset;
        var Bbox = GetBoundingBox();
        if (Bbox is null)
            return Offset;
        var Zmin = Bbox.Transform.OfPoint(Bbox.Min).Z;
        var Zmax = Bbox.Transform.OfPoint(Bbox.Max).Z;
        if (Offset > Zmin && Offset < Zmax)
            return Offset;
        return Zmax - 0.01;
    }

    private BoundingBoxXYZ GetBoundingBox()
    {
        return _View3D.GetSectionBox();
    }

    private bool IsCropBoxActive()
    {
        return _View3D.IsSectionBoxActive;
    }

    /// <summary>
    /// Without a valid selected manipulator, the height is one unit above the highest visible
    /// element; with one, it is derived from the elements near the manipulator.
    /// </summary>
    private double GetSketchPlaneZCoordinateResult()
    {
        if (!IsManipulatorSelected())
            return GetTopOfVisibleElementsZCoordinate();
        return GetSketchPlaneZCoordinateResultBasedOnBoundingBox();
    }

    private bool IsManipulatorSelected()
    {
        // An id that is invalid, missing from the document or belongs to an element that is no
        // longer valid counts as not selected.
        var ElementId = ServiceContainer.GetSelectionManager().GetSelectedManipulatorId();
        if (ElementId.Equals(ElementId.InvalidElementId))
            return false;
        var ElementExist = _Document.GetElement(ElementId);
        return ElementExist?.IsValidObject ?? false;
    }

    private double GetSketchPlaneZCoordinateResultBasedOnBoundingBox()
    {
        var Bbox = GetMaximumPlaneCoordinateBbox();
        var LowestZCoordinate = GetTopOfVisibleElementsZCoordinate();
        if (Bbox is null)
            return LowestZCoordinate;

        // The union box's top is replaced by the top-of-visible height, and the result is one unit
        // above the highest nearby element, or 1 when none has a box. Example: a visible top of 5
        // gives a box top of 6, and nearby elements topping at 4 give 5.
        SetWorkPlaneOffsetBasedOnGeometricPlacement(Bbox, LowestZCoordinate);
        var NearGeoElements = GetNearGeoElements(Bbox);
        var NewZValueBasedOnExistingElements = GetCorrectZBasedOnExistingGeoElements(NearGeoElements);

        var ValueAfterAdjustment = NewZValueBasedOnExistingElements + 1;
        return ValueAfterAdjustment;
    }

    private BoundingBoxXYZ GetMaximumPlaneCoordinateBbox()
    {
        var BBoxCollection = ServiceContainer.GetSelectionManager().GetSelectedManipulatorId()
            .GetViewBoundingBoxes(_View3D)
            .Where(x => x != null)
            .ToList();
        if (CollectionHelper.IsNullOrEmpty(BBoxCollection))
            return null;
        // Aggregate seeds with the first box, and UnionBoxes grows that same object in place, so
        // the first element's box is modified and returned.
        var MaxBoundingBox = BBoxCollection.Aggregate(UnionBoxes);
        return MaxBoundingBox;
    }

    /// <summary>
    /// Grows the box per axis to contain the point; for example, Min (0,0,0), Max (2,2,2) and point
    /// (3,-1,1) give Min (0,-1,0) and Max (3,2,2).
    /// </summary>
    private void AdjustBboxMaxValueToSketchPlaneZCoordinate(BoundingBoxXYZ Bbox, XYZ XYZ)
    {
        Bbox.Min = new XYZ(Math.Min(Bbox.Min.X, XYZ.X),
                           Math.Min(Bbox.Min.Y, XYZ.Y),
                           Math.Min(Bbox.Min.Z, XYZ.Z));

        Bbox.Max = new XYZ(Math.Max(Bbox.Max.X, XYZ.X),
                           Math.Max(Bbox.Max.Y, XYZ.Y),
                           Math.Max(Bbox.Max.Z, XYZ.Z));
    }

    public BoundingBoxXYZ UnionBoxes(BoundingBoxXYZ Bbox, BoundingBoxXYZ OtherBbox)
    {
        AdjustBboxMaxValueToSketchPlaneZCoordinate(Bbox, OtherBbox.Min);
        AdjustBboxMaxValueToSketchPlaneZCoordinate(Bbox, OtherBbox.Max);
        return Bbox;
    }

    private double GetCorrectZBasedOnExistingGeoElements(IList<Element> NearGeoElements)
    {
        var BBoxCollection = NearGeoElements.Select(GetBoundingBoxXYZ)
                                            .Where(x => x != null)
                                            .ToList();
        if (CollectionHelper.IsNullOrEmpty(BBoxCollection))
            return 0d;
        var MaxBBoxZValue = BBoxCollection.Max(x => x.Max.Z);
        return MaxBBoxZValue;
    }

    private IList<Element> GetNearGeoElements(BoundingBoxXYZ Bbox)
    {
        // The outline uses the box corners with no transform, and each element from the view
        // collector is tested against it.
        var Filter = new BoundingBoxIntersectsFilter(new Outline(Bbox.Min, Bbox.Max));

        var GeoElementsNearAndVisible = new FilteredElementCollector(_Document, _View3D.Id)
                                                   .WhereElementIsNotElementType()
                                                   .Where(x => ServiceContainer.GetSketchingElementOperationEditor().IsNotVariableRiseElevation(x))
                                                   .Where(IsElementVisibleInView)
                                                   .Where(x => Filter.PassesFilter(x))
                                                   .ToList();
        return GeoElementsNearAndVisible;
    }

    private void SetWorkPlaneOffsetBasedOnGeometricPlacement(BoundingBoxXYZ Bbox, double BboxValue)
    {
        var BboxMax = Bbox.Max;
        var NewPointWithSetBboxValue = new XYZ(BboxMax.X, BboxMax.Y, BboxValue);
        Bbox.Max = NewPointWithSetBboxValue;
    }

    private double GetTopOfVisibleElementsZCoordinate()
    {
        var BBoxCollection = new FilteredElementCollector(_Document, _View3D.Id)
                                    .WhereElementIsNotElementType()
                                    .Where(x => ServiceContainer.GetSketchingElementOperationEditor().IsNotVariableRiseElevation(x))
                                    .Where(IsElementVisibleInView)
                                    .Select(GetMaximumNearSketchPlaneZCoordinateBbox)
                                    .Where(x => x != null)
                                    .ToList();

        if (CollectionHelper.IsNullOrEmpty(BBoxCollection))
            return 0d;

        // Returns one unit above the highest box top among visible elements; when no element has a
        // box in this view it returns 0, without the added unit.
        return BBoxCollection.Max(x => x.Max.Z) + 1d;
    }

    private bool IsElementVisibleInView(Element x)
    {
        // During temporary hide/isolate every element counts as visible, so hidden elements also
        // feed the height calculations.
        if (_View3D.IsInTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate))
            return true;
        return !x.IsHidden(_View3D);
    }

    private IList<ElementId> GetTemporaryPointIndentifierCollection()
    {
        return GetSelectionManipulatorPointLocationCollection()
            .Select(Point.Create)
            .Select(x => new ElementId(x.Id))
            .ToList();
    }

    private IList<XYZ> GetSelectionManipulatorPointLocationCollection()
    {
        // With a section box active, this gives two points just inside its corners; otherwise it
        // gives six points at 29999 along each axis direction, the same limit as ClampZValue.
        var CheckIfPlanePropertyIsModified = IsCropBoxActive();
        if (!CheckIfPlanePropertyIsModified)
            return GetBasedOnCoarseUpperLimitPointCollection();

        return GetCroppedBasedOnCropBoundariesPointCollection();
    }

    private IList<XYZ> GetCroppedBasedOnCropBoundariesPointCollection()
    {
        var _BoundingBoxXYZ = GetBoundingBox();
        // Each corner is moved 0.1 inward along the Min-to-Max diagonal and then mapped by the box
        // transform; for example, Min (0,0,0) and Max (10,0,0) give (0.1,0,0) and (9.9,0,0) before
        // the transform.
        var Direction = (_BoundingBoxXYZ.Max - _BoundingBoxXYZ.Min).Normalize();
        return new List<XYZ>
            {
                _BoundingBoxXYZ.Min + (Direction * 0.1),
                _BoundingBoxXYZ.Max - (Direction * 0.1)
            }.Select(_BoundingBoxXYZ.Transform.OfPoint)
             .ToList();
    }

    private IList<XYZ> GetBasedOnCoarseUpperLimitPointCollection()
    {
        return new List<XYZ>
        {
            new XYZ(0d, 0d, -29999d),
            new XYZ(-29999d, 0d, 0d),
            new XYZ(0d, 29999d, 0d),
            new XYZ(29999d, 0d, 0d),
            new XYZ(0d, -29999d, 0d),
            new XYZ(0d, 0d, 29999d)
        };
    }

    private void SetWorkPlaneOffsetParameter()
    {
        if (_WorkPlane is null)
            return;

        // The value is recorded before being set to 0 so Reset can write it back; a missing
        // parameter records null and changes nothing.
        var WorkPlaneParameter = _WorkPlane.get_Parameter(WorkPlaneOffsetParameter);
        _WorkPlaneParameterValue = WorkPlaneParameter?.AsDouble();
        WorkPlaneParameter?.Set(0.0d);
    }

    public void Reset()
    {
        ResetWorkPlane();
        RestoreWorkPlaneOverrides();
        _View3D.HideActiveWorkPlane();
        ResetWorkPlaneOffsetParameter();
    }

    private void ResetWorkPlane()
    {
        if (_SavedSketchPlane is null)
            return;
        _View3D.SketchPlane = _SavedSketchPlane;
    }

    private void ResetWorkPlaneOffsetParameter()
    {
        if (!_WorkPlaneParameterValue.HasValue)
            return;
        if (_WorkPlane is null)
            return;
        var WorkPlaneParameter = _WorkPlane.get_Parameter(WorkPlaneOffsetParameter);
        if (_WorkPlaneParameterValue.HasValue)
            WorkPlaneParameter?.Set(_WorkPlaneParameterValue.Value);
    }

    private void RestoreWorkPlaneOverrides()
    {
        if (_WorkPlane is null)
            return;
        if (!_View3D.AreGraphicsOverridesAllowed())
            return;
        if (_OverrideGraphicSettings is null)
            return;

        _View3D.SetElementOverrides(_WorkPlane.Id, _OverrideGraphicSettings);
    }

    public void OverrideSettingsForWorkPlane()
    {
        if (_WorkPlane is null)
            return;

        // Current overrides are captured before the runtime manager applies its work plane
        // settings, so Reset can put them back.
        _OverrideGraphicSettings = _View3D.GetElementOverrides(_WorkPlane.Id);
        ServiceContainer.GetRuntimeVariablesManager().SetSettingsForWorkPlane(_WorkPlane.Id, _View3D);

    }

    public void Hide()
    {
        try
        {
            _View3D.HideActiveWorkPlane();
        }
        catch
        {
        }
    }

    public void ResetViewSettings()
    {
        var ElementCollector = GetNearGeometricElements();
        // Returns early on an empty list, so HideElements is only called with at least one id.
        if (!ElementCollector.Any())
            return;
        _View3D.HideElements(ElementCollector);
    }

    /// <summary>
    /// Collects elements of the work plane category in this view, other than this view's own work
    /// plane, that can be hidden and are not hidden yet.
    /// </summary>
    private IList<ElementId> GetNearGeometricElements()
    {
        return new FilteredElementCollector(_Document, _View3D.Id)
          .OfCategory(WorkPlaneCategory)
          .Where(IsNotWorkPlane)
          .Where(IsAbleToBeHidden)
          .Where(IsVisible)
          .Select(x => x.Id)
          .ToList();
    }

    public bool IsActivated => _IsActivated;

    private void SetActivated(bool State)
    {
        _IsActivated = State;
    }

    private Element GetWorkPlaneInView(View3D View3D)
    {
        return View3D.GetDependentElements(new ElementCategoryFilter(WorkPlaneCategory))
                     .Select(_Document.GetElement)
                     .FirstOrDefault();


    }

    public void DeleteTemporaryElements()
    {
        if (!_TemporaryPointsIdentifierCollection.Any())
            return;
        _Document.Delete(_TemporaryPointsIdentifierCollection);
    }

    private BoundingBoxXYZ GetBoundingBoxXYZ(Element x)
    {
        return x.get_BoundingBox(_View3D);
    }

    private BoundingBoxXYZ GetMaximumNearSketchPlaneZCoordinateBbox(Element x)
    {
        return x.get_BoundingBox(_View3D);
    }

    private bool IsNotWorkPlane(Element x)
    {
        return _WorkPlane is null || !x.Id.Equals(_WorkPlane.Id);
    }

    private bool IsAbleToBeHidden(Element x)
    {
        return x.CanBeHidden(_View3D);
    }

    private bool IsVisible(Element x)
    {
        return !x.IsHidden(_View3D);
    }
}
