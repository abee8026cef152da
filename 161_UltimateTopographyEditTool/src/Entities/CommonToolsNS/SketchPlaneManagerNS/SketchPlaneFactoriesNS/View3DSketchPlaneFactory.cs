/*
 * Switches a Revit 3D view to a horizontal sketch plane at a chosen elevation and later puts the
 * view back. Activate first assigns a temporary vertical plane through the origin and, for an
 * unlocked view, turns the camera to look straight down. It then assigns the horizontal plane, and
 * either restores the saved camera or, for a locked view, shows the work plane and briefly creates
 * point shapes that are deleted before it returns; last, it zeroes the work plane grid spacing.
 * The elevation is either the caller's value or one derived from visible element bounding boxes,
 * pulled inside an active section box or scope box and clamped. Reset restores the sketch plane,
 * work plane overrides and grid spacing from state captured by the constructor, Activate and
 * OverrideSettingsForWorkPlane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.SketchPlaneFactoriesNS
{
    internal class View3DSketchPlaneFactory : ISketchPlaneFactory
    {
        /// <summary>
        /// Set to true at the end of Activate; nothing in this class sets it back to false.
        /// </summary>
        public bool IsActivated { get; private set; }

        private readonly View3D _view3D;
        /// <summary>
        /// Camera saved by SetViewOrientationFromTop on every Activate, even for a locked view, and
        /// put back by SetFinalPlane when the view is unlocked.
        /// </summary>
        private ViewOrientation3D _savedOrientation;
        private readonly Document _doc;
        /// <summary>
        /// Ids of the point shapes made for a locked view; they last only until the finally block
        /// of SetFinalPlane deletes them and nulls this field.
        /// </summary>
        private IList<ElementId> _fakeElementIds;
        /// <summary>
        /// Sketch plane the view had at construction, put back by Reset; when null, Reset leaves
        /// the current plane in place.
        /// </summary>
        private readonly SketchPlane _iniSketchPlane;
        /// <summary>
        /// Overrides saved by OverrideSettingsForWorkPlane; while null, ResetOvverrideSettings does
        /// nothing.
        /// </summary>
        private OverrideGraphicSettings _savedSettings;
        /// <summary>
        /// Grid spacing read by SetNewStep before zeroing it; null when no work plane element or
        /// parameter was found, so SetIniStep skips the restore.
        /// </summary>
        private double? _iniStep;
        /// <summary>
        /// First Level element that depends on this view, or null; every work plane step checks for
        /// null.
        /// </summary>
        private readonly Element _workPlane;
        /// <summary>
        /// Distance from the origin of the six default points in GetDefaultCoordinates.
        /// </summary>
        private const double RevitMaxRadius = 29999.0;
        private const double WorkPlaneGridStep = 0.0;

        public View3DSketchPlaneFactory(View3D view3D)
        {
            _view3D = view3D;

            // _doc is assigned before GetWorkPlane runs because that method resolves ids through
            // _doc.
            _doc = view3D.Document;

            _iniSketchPlane = view3D.SketchPlane;

            _workPlane = GetWorkPlane(view3D);

            IsActivated = false;
        }

        /// <summary>
        /// Order matters: the vertical fake plane and top-down camera come before the horizontal
        /// plane, and grid spacing is zeroed last. The call creates sketch planes and sets
        /// parameters, so Revit requires an open transaction around it.
        /// </summary>
        public void Activate(double elevation)
        {
            SetFakePlane();

            SetFinalPlane(elevation);

            SetNewStep();

            IsActivated = true;
        }

        private void SetFakePlane()
        {
            var fakeNormal = GetFakeNormal();

            var plane = Plane.CreateByNormalAndOrigin(fakeNormal, XYZ.Zero);

            var fakePlane = SketchPlane.Create(_doc, plane);

            // The camera is saved and turned before the fake plane is assigned to the view.
            SetViewOrientationFromTop();

            _view3D.SketchPlane = fakePlane;
        }

        /// <summary>
        /// Returns BasisY when the normalized view direction equals +X or -X, otherwise BasisX;
        /// either normal is horizontal, so the plane built from it in SetFakePlane is vertical.
        /// </summary>
        private XYZ GetFakeNormal()
        {
            var viewDirection = _view3D.ViewDirection.Normalize();

            if (viewDirection.Equals(XYZ.BasisX) || viewDirection.Equals(XYZ.BasisX.Negate()))
            {
                return XYZ.BasisY;
            }

            return XYZ.BasisX;
        }

        private void SetViewOrientationFromTop()
        {
            _savedOrientation = _view3D.GetOrientation();

            // A locked view keeps its camera, but the orientation above is still saved.
            if (_view3D.IsLocked)
            {
                return;
            }

            // Keeps the eye position, puts up along +Y and looks along -Z, so the view faces
            // straight down.
            _view3D.SetOrientation(new ViewOrientation3D(
                _savedOrientation.EyePosition,
                XYZ.BasisY,
                XYZ.BasisZ.Negate()));
        }

        private void SetFinalPlane(double elevation)
        {
            var finalPlane = CreateFinalPlane(elevation);

            try
            {
                _view3D.SketchPlane = finalPlane;

                if (_view3D.IsLocked)
                {
                    ShowWorkPlane();

                    // Point shapes at the extents given by GetCoordinates: two inside an active
                    // section box, otherwise six far out on the axes.
                    _fakeElementIds = CreateFakeElements();
                }
                else
                {
                    // Puts back the camera that SetViewOrientationFromTop turned to face down.
                    _view3D.SetOrientation(_savedOrientation);
                }
            }
            finally
            {
                // Runs even when a step above throws, so the point shapes are deleted before this
                // method returns.
                DeleteFakeElements();
            }
        }

        private void ShowWorkPlane()
        {
            _view3D.ShowActiveWorkPlane();
        }

        private SketchPlane CreateFinalPlane(double pointElevation)
        {
            // In PlanarRegion and GenerateContour modes the caller's elevation is used as is;
            // every other mode derives it from the model.
            var elevation = IoCContainer.CurrentState.MainMode is MainMode.PlanarRegion or MainMode.GenerateContour
                ? pointElevation
                : GetElevation();

            var xOrigin = 0.0;

            // Both sources of elevation pass through the ±29999 clamp.
            var z = CheckElevation(elevation);

            // Normal +Z makes the plane horizontal; only its height varies.
            var finalPlane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(xOrigin, xOrigin, z));

            var workPlane = SketchPlane.Create(_doc, finalPlane);

            return workPlane;
        }

        /// <summary>
        /// Example: 35000 becomes 29999, -40000 becomes -29999, 120 stays 120.
        /// </summary>
        private double CheckElevation(double elevation)
        {
            if (elevation > 29_999)
            {
                return 29_999;
            }
            if (elevation < -29_999)
            {
                return -29_999;
            }
            return elevation;
        }

        private double GetElevation()
        {
            var newElevation = GetElevationFromElements();

            return CheckIsElevationInsideBox(newElevation);
        }

        private double CheckIsElevationInsideBox(double elevation)
        {
            // The section box is applied first, so the scope box check sees the already adjusted
            // value.
            var newElevation = CheckForSectionBox(elevation);

            newElevation = CheckForScopeBox(newElevation);

            return newElevation;
        }

        /// <summary>
        /// Keeps the elevation only when it lies strictly between the scope box's lower and upper Z
        /// in this view, otherwise returns 10 below its top. Example: box Z 0 to 50 and elevation
        /// 80 gives 40; elevation exactly 50 also gives 40.
        /// </summary>
        private double CheckForScopeBox(double newElevation)
        {
            if (!IsScopeBoxVisible())
            {
                return newElevation;
            }

            var idParam = _view3D.get_Parameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP);

            var idValue = idParam.AsElementId();

            var scopeBox = _doc.GetElement(idValue);

            var bBox = scopeBox.get_BoundingBox(_view3D);

            if (bBox == null)
            {
                return newElevation;
            }

            var minZ = bBox.Min.Z;

            var maxZ = bBox.Max.Z;

            if (newElevation > minZ && newElevation < maxZ)
            {
                return newElevation;
            }

            return maxZ - 10;
        }

        /// <summary>
        /// True when the view's volume-of-interest parameter holds a valid element id, that is when
        /// a scope box is assigned.
        /// </summary>
        private bool IsScopeBoxVisible()
        {
            var idParam = _view3D.get_Parameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP);

            var idValue = idParam.AsElementId();

            var checkIsScopeAvailable =
                idValue.Equals(ElementId.InvalidElementId);

            return !checkIsScopeAvailable;
        }

        /// <summary>
        /// Same rule as the scope box check, but the box corners are first mapped through the
        /// section box transform to world Z. Example: world Z 5 to 25 and elevation 30 gives 15.
        /// </summary>
        private double CheckForSectionBox(double elevation)
        {
            if (!IsSectionBoxVisible())
            {
                return elevation;
            }

            var sBox = GetSectionBox();

            if (sBox == null)
            {
                return elevation;
            }

            var bBoxMinInWorld = sBox.Transform.OfPoint(sBox.Min);

            var lowerElevation = bBoxMinInWorld.Z;

            var bBoxMaxInWorld = sBox.Transform.OfPoint(sBox.Max);

            var upperElevation = bBoxMaxInWorld.Z;

            if (elevation > lowerElevation && elevation < upperElevation)
            {
                return elevation;
            }

            return upperElevation - 10;
        }

        private BoundingBoxXYZ GetSectionBox()
        {
            return _view3D.GetSectionBox();
        }

        private bool IsSectionBoxVisible()
        {
            return _view3D.IsSectionBoxActive;
        }

        /// <summary>
        /// Without a valid topography the top of all visible elements is used; with one, only
        /// elements over the topography's footprint count.
        /// </summary>
        private double GetElevationFromElements()
        {
            return !IsTopoValid()
                ? GetMaxElevationOnView()
                : GetElevationFromElementsAboveTopo();
        }

        /// <summary>
        /// Valid means the manager returns a real id whose element still exists and reports
        /// IsValidObject.
        /// </summary>
        private bool IsTopoValid()
        {
            var topoId = IoCContainer.TopoManager.GetTopoId();

            if (!topoId.Equals(ElementId.InvalidElementId))
            {
                var topoElement = _doc.GetElement(topoId);

                return topoElement is { IsValidObject: true };
            }

            return false;
        }

        /// <summary>
        /// Stretches the topography box up to the highest visible top plus 7, then takes the
        /// highest top among visible elements intersecting it, plus 7. Example: topography Z 0 to
        /// 20 and tallest element at 30 give a box to Z 37; if elements inside top out at 24, the
        /// result is 31. With none inside, the result is 7.
        /// </summary>
        private double GetElevationFromElementsAboveTopo()
        {
            var outlineBBox = CollectBBoxFromTopo();

            var maxElevationOnView = GetMaxElevationOnView();

            if (outlineBBox == null)
            {
                return maxElevationOnView;
            }

            SetMaxElevationToBBox(outlineBBox, maxElevationOnView);

            var elementsInside = GetElementsInsideBBox(outlineBBox);

            var maxPoint = GetMaxPointFromElements(elementsInside);

            return maxPoint + 7;
        }

        /// <summary>
        /// Aggregate seeds with the first non-null box and grows that same object in place, so the
        /// returned box is the list's first box widened to cover the rest; null when there are
        /// none.
        /// </summary>
        private BoundingBoxXYZ CollectBBoxFromTopo()
        {
            var bBoxList = IoCContainer.TopoManager.GetTopoElement().GetCommonBoundingBoxes(_view3D)
                .Where(x => x != null).ToList();

            if (!bBoxList.Any())
            {
                return null;
            }

            var resultBb = bBoxList.Aggregate(ExpandToContain);

            return resultBb;
        }

        /// <summary>
        /// Widens bb per axis so it contains p; bb is changed in place.
        /// </summary>
        private void ExpandToContain(BoundingBoxXYZ bb, XYZ p)
        {
            bb.Min = new XYZ(
                Math.Min(bb.Min.X, p.X),
                Math.Min(bb.Min.Y, p.Y),
                Math.Min(bb.Min.Z, p.Z)
            );
            bb.Max = new XYZ(
                Math.Max(bb.Max.X, p.X),
                Math.Max(bb.Max.Y, p.Y),
                Math.Max(bb.Max.Z, p.Z)
            );
        }

        /// <summary>
        /// Returns bb after growing it over both corners of other, which lets it act as the
        /// Aggregate step in CollectBBoxFromTopo.
        /// </summary>
        public BoundingBoxXYZ ExpandToContain(BoundingBoxXYZ bb, BoundingBoxXYZ other)
        {
            ExpandToContain(bb, other.Min);
            ExpandToContain(bb, other.Max);
            return bb;
        }

        private double GetMaxPointFromElements(IList<Element> elementsInside)
        {
            // Elements with no bounding box in this view are skipped; 0.0 when none remain.
            var bBoxes = elementsInside.Select(s => s.get_BoundingBox(_view3D)).Where(x => x != null).ToList();

            if (!bBoxes.Any())
            {
                return 0.0;
            }

            return bBoxes.Max(x => x.Max.Z);
        }

        private IList<Element> GetElementsInsideBBox(BoundingBoxXYZ bBox)
        {
            var outline = new Outline(bBox.Min, bBox.Max);

            var filter = new BoundingBoxIntersectsFilter(outline);

            // The collector is scoped to this view; an element is kept only if the factory accepts
            // its bounding box, IsVisible passes and it intersects the outline.
            var elements = new FilteredElementCollector(_doc, _view3D.Id)
                .WhereElementIsNotElementType()
                .Where(IoCContainer.FiltersFactory.IsElementsBoundingBoxProper)
                .Where(IsVisible)
                .Where(filter.PassesFilter)
                .ToList();

            return elements;
        }

        /// <summary>
        /// Only the top Z is replaced; the X and Y extents of the topography box stay.
        /// </summary>
        private void SetMaxElevationToBBox(BoundingBoxXYZ bBox, double maxElevationOnView)
        {
            var bBoxMax = bBox.Max;

            var newMaxPoint = new XYZ(bBoxMax.X, bBoxMax.Y, maxElevationOnView);

            bBox.Max = newMaxPoint;
        }

        /// <summary>
        /// Highest bounding box top among visible elements plus 7, or plain 0.0 when none qualify.
        /// Example: tops at 12 and 30 give 37.
        /// </summary>
        private double GetMaxElevationOnView()
        {
            var boundingBoxes = new FilteredElementCollector(_doc, _view3D.Id)
                .WhereElementIsNotElementType()
                .Where(IoCContainer.FiltersFactory.IsElementsBoundingBoxProper)
                .Where(IsVisible)
                .Select(s => s.get_BoundingBox(_view3D))
                .Where(x => x != null)
                .ToList();

            if (!boundingBoxes.Any())
            {
                return 0.0;
            }

            var maxZ = boundingBoxes.Max(x => x.Max.Z);

            return maxZ + 7;
        }

        /// <summary>
        /// During temporary hide/isolate every element counts as visible; otherwise the element's
        /// hidden state in this view decides.
        /// </summary>
        private bool IsVisible(Element arg)
        {
            if (_view3D.IsInTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate))
            {
                return true;
            }

            return !arg.IsHidden(_view3D);
        }

        /// <summary>
        /// Each coordinate becomes point geometry passed to the direct shape creator with false;
        /// the returned ids are kept for DeleteFakeElements.
        /// </summary>
        private IList<ElementId> CreateFakeElements()
        {
            var points = GetCoordinates();

            var directShapeElements = points.Select(Point.Create)
                .Select(geomObject => IoCContainer.DirectShapeCreator.Create(geomObject, false)).ToList();

            return directShapeElements;
        }

        private IList<XYZ> GetCoordinates()
        {
            return !IsSectionBoxVisible()
                ? GetDefaultCoordinates()
                : GetCoordinatesFromSectionBox();
        }

        /// <summary>
        /// Steps 1 unit inward from each corner along the box diagonal, in box coordinates, then
        /// maps both points to world. Example: Min (0,0,0), Max (3,4,0) give direction (0.6,0.8,0)
        /// and points (0.6,0.8,0) and (2.4,3.2,0) before the transform.
        /// </summary>
        private IList<XYZ> GetCoordinatesFromSectionBox()
        {
            var sBox = GetSectionBox();

            var digit = 1.0;

            var normalize = (sBox.Max - sBox.Min).Normalize();

            var result = new List<XYZ>
            {
                sBox.Min + normalize * digit,
                sBox.Max - normalize * digit,
            }.Select(sBox.Transform.OfPoint).ToList();

            return result;
        }

        /// <summary>
        /// One point at distance 29999 along each of the six axis directions.
        /// </summary>
        private IList<XYZ> GetDefaultCoordinates()
        {
            var coordinates = new List<XYZ>()
            {
                new XYZ(0.0, 0.0, -RevitMaxRadius),
                new XYZ(-RevitMaxRadius, 0.0, 0.0),

                new XYZ(0.0, RevitMaxRadius, 0.0),
                new XYZ(RevitMaxRadius, 0.0, 0.0),

                new XYZ(0.0, -RevitMaxRadius, 0.0),
                new XYZ(0.0, 0.0, RevitMaxRadius),
            };

            return coordinates;
        }

        /// <summary>
        /// Saves the work plane grid spacing in _iniStep and sets it to 0; with no parameter both
        /// steps are skipped and _iniStep becomes null.
        /// </summary>
        private void SetNewStep()
        {
            if (_workPlane is null)
            {
                return;
            }

            var wpGridParam = _workPlane.get_Parameter(BuiltInParameter.WORK_PLANE_GRID_SPACING);

            _iniStep = wpGridParam?.AsDouble();

            wpGridParam?.Set(0.0);
        }

        /// <summary>
        /// Restores the sketch plane, then the work plane overrides, hides the work plane and
        /// restores grid spacing; each restore skips itself when its saved value is missing. Like
        /// Activate, it needs an open transaction.
        /// </summary>
        public void Reset()
        {
            ReturnIniPlane();

            ResetOvverrideSettings();

            _view3D.HideActiveWorkPlane();

            SetIniStep();
        }

        private void ReturnIniPlane()
        {
            if (_iniSketchPlane is null)
            {
                return;
            }

            _view3D.SketchPlane = _iniSketchPlane;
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

            var wpGridParam = _workPlane.get_Parameter(BuiltInParameter.WORK_PLANE_GRID_SPACING);

            if (_iniStep != null)
            {
                wpGridParam?.Set(_iniStep.Value);
            }
        }

        /// <summary>
        /// Applies the saved overrides only when a work plane exists, the view allows overrides and
        /// settings were saved.
        /// </summary>
        private void ResetOvverrideSettings()
        {
            if (_workPlane is null)
            {
                return;
            }

            if (!_view3D.AreGraphicsOverridesAllowed())
            {
                return;
            }

            if (_savedSettings is null)
            {
                return;
            }

            _view3D.SetElementOverrides(_workPlane.Id, _savedSettings);
        }

        /// <summary>
        /// Must run before Reset for the original overrides to come back; the new overrides are
        /// applied by the interface manager.
        /// </summary>
        public void OverrideSettingsForWorkPlane()
        {
            if (_workPlane is null)
            {
                return;
            }

            _savedSettings = _view3D.GetElementOverrides(_workPlane.Id);

            IoCContainer.InterfaceManager.SetSettingsForWorkPlane(_workPlane.Id, _view3D);
        }

        public void Hide()
        {
            try
            {
                // Any exception here is swallowed, so Hide does not throw from this step.
                _view3D.HideActiveWorkPlane();
            }
            catch
            {
                // ignored
            }
        }

        public void ResetViewSettings()
        {
            var workPlaneIds = GetWorkPlaneElements();

            // With no Levels to hide, HideElements is not called.
            if (!workPlaneIds.Any())
            {
                return;
            }

            // Hides every visible, hideable Level in the view except the work plane element, if
            // there is one.
            _view3D.HideElements(workPlaneIds);
        }

        /// <summary>
        /// Levels in this view that can be hidden and are still shown, leaving out the work plane
        /// element when there is one.
        /// </summary>
        private IList<ElementId> GetWorkPlaneElements()
        {
            return new FilteredElementCollector(_doc, _view3D.Id)
                .OfCategory(BuiltInCategory.OST_Levels)
                .Where(x => _workPlane is null || !x.Id.Equals(_workPlane.Id))
                .Where(x => x.CanBeHidden(_view3D))
                .Where(x => !x.IsHidden(_view3D))
                .Select(s => s.Id).ToList();
        }

        /// <summary>
        /// Takes the first Level among the view's dependent elements, or null when there is none.
        /// </summary>
        private Element GetWorkPlane(View view)
        {
            var elementIds = view.GetDependentElements(
                new ElementCategoryFilter(BuiltInCategory.OST_Levels));

            var elements = elementIds.Select(_doc.GetElement);

            return elements.FirstOrDefault();
        }

        public void DeleteFakeElements()
        {
            // Returns at once when no ids are stored, so repeated calls do nothing.
            if (_fakeElementIds is null || !_fakeElementIds.Any())
            {
                return;
            }

            _doc.Delete(_fakeElementIds);

            // The deleted ids are forgotten, so a later call does not delete them again.
            _fakeElementIds = null;
        }
    }
}
