/*
 * Temporarily replaces a 3D view's sketch plane with a horizontal plane at a chosen elevation,
 * then puts the view back. The constructor records the view, its document, its starting sketch
 * plane and the first level element that depends on the view. Activate first assigns a vertical
 * plane while the view looks straight down. It then computes the horizontal plane, places
 * temporary point shapes, shows the work plane, assigns the final plane, restores the orientation
 * and deletes the points. Last, it zeroes the level's extension-length parameter. Reset undoes the
 * plane, overrides, visibility and parameter changes; overrides are restored only if
 * OverrideSettingsForWorkPlane ran earlier.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Visual;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.SketchPlaneFactoriesNS
{
    internal class View3DSketchPlaneFactory : ISketchPlaneFactory
    {
        /// <summary>
        /// State is captured once, so Reset returns to the plane the view had before the first
        /// Activate, even after repeated activations. _workPlane is null when no level depends on
        /// the view, and every level-related step then does nothing.
        /// </summary>
        public View3DSketchPlaneFactory(View3D view3D)
        {
            _view3D = view3D;
            _doc = view3D.Document;
            _iniSketchPlane = view3D.SketchPlane;
            _workPlane = GetWorkPlane(view3D);
            IsActivated = false;
        }

        private readonly View3D _view3D;
        private readonly Document _doc;
        /// <summary>
        /// Filled by SetViewOrientationFromTop and put back by SetFinalPlane, even for locked
        /// views.
        /// </summary>
        private ViewOrientation3D _savedOrientation;
        /// <summary>
        /// Ids of the temporary point shapes; null until Activate has run.
        /// </summary>
        private IList<ElementId> _fakeElementIds;
        private readonly SketchPlane _iniSketchPlane;
        /// <summary>
        /// Overrides captured by OverrideSettingsForWorkPlane; while null, ResetOvverrideSettings
        /// restores nothing.
        /// </summary>
        private OverrideGraphicSettings _savedSettings;
        /// <summary>
        /// The level's extension-length value before SetNewStep changed it; null if the parameter
        /// was absent or never read.
        /// </summary>
        private double? _iniStep;
        private readonly Element _workPlane;
        private const double RevitMaxRadius = 29999;
        /// <summary>
        /// Value written into the level's extension-length parameter while activated.
        /// </summary>
        private const double WorkPlaneGridStep = 0.0;

        /// <summary>
        /// Set nesessary settings for Revit View
        /// </summary>
        public void Reset()
        {
            // Restoring the plane, the overrides and the parameter each skip themselves when
            // nothing was saved.
            ReturnIniPlane();
            ResetOvverrideSettings();
            _view3D.HideActiveWorkPlane();
            SetIniStep();
        }

        /// <summary>
        /// Set fake sketch plane in order to have nessesary snaps
        /// </summary>
        /// <param name="elevation">This elevation is needed if Revit View and Topo are not connected</param>
        public void Activate(double elevation)
        {
            // The vertical plane is assigned before the final one, and the parameter changes last.
            // IsActivated becomes true only if every earlier step returns normally.
            SetFakePlane();
            SetFinalPlane(elevation);
            SetNewStep();
            IsActivated = true;
        }

        /// <summary>
        /// Set fake sketch plane in order to have nessesary snaps
        /// </summary>
        private void SetFakePlane()
        {
            SketchPlane sketchPlane = null;
            // A horizontal normal through the origin gives a vertical plane. It replaces the
            // view's current plane before the final plane is assigned.
            Plane plane = Plane.CreateByNormalAndOrigin(GetFakeNormal(), XYZ.Zero);
            sketchPlane = SketchPlane.Create(_doc, plane);
            // The orientation is saved and turned before the assignment, so the view looks down
            // while the vertical plane is set.
            SetViewOrientationFromTop();
            _view3D.SketchPlane = sketchPlane;
        }

        /// <summary>
        /// Check normal for fake plane
        /// </summary>
        /// <returns>Normal for fake plane</returns>
        private XYZ GetFakeNormal()
        {
            // Only an exact +X or -X view direction selects BasisY. Any other direction, such as a
            // top view looking along -Z, gets BasisX.
            XYZ normal = _view3D.ViewDirection.Normalize();
            if (normal.Equals(XYZ.BasisX) || normal.Equals(XYZ.BasisX.Negate()))
            {
                return XYZ.BasisY;
            }
            return XYZ.BasisX;
        }
        /// <summary>
        /// Set Top view
        /// </summary>
        private void SetViewOrientationFromTop()
        {
            // Saved before the lock check, so SetFinalPlane always has an orientation to compare
            // against. A locked view is neither turned nor restored.
            _savedOrientation = _view3D.GetOrientation();
            if (_view3D.IsLocked)
            {
                return;
            }
            // Keeps the eye position, takes +Y as up and -Z as forward, so the view looks straight
            // down.
            _view3D.SetOrientation(new ViewOrientation3D(_savedOrientation.EyePosition, XYZ.BasisY, XYZ.BasisZ.Negate()));
        }

        /// <summary>
        /// Set final sketch plane
        /// </summary>
        /// <param name="elevation">This elevation is needed if Revit View and Topo are not connected</param>
        private void SetFinalPlane(double elevation)
        {
            // Order: create the horizontal plane, place the point shapes, show the work plane,
            // assign the plane, restore the orientation, then delete the points. The points exist
            // only while the new plane is being assigned.
            SketchPlane sketchPlane = CreateFinalPlane(elevation);
            _fakeElementIds = CreateFakeElements();
            ShowWorkPlane();
            _view3D.SketchPlane = sketchPlane;
            if (!_view3D.IsLocked)
            {
                _view3D.SetOrientation(_savedOrientation);
            }
            DeleteFakeElements();
        }

        /// <summary>
        /// Show work plane in view
        /// </summary>
        private void ShowWorkPlane()
        {
            _view3D.ShowActiveWorkPlane();
        }

        /// <summary>
        /// Create final plane
        /// </summary>
        /// <param name="pointElevation">This elevation is needed if Revit View and Topo are not connected</param>
        /// <returns>Final sketch plane</returns>
        private SketchPlane CreateFinalPlane(double pointElevation)
        {
            double elevation;
            // In Relief and Drainage modes the caller's elevation is used directly. Every other
            // mode derives it from elements in the view.
            if (IoCContainer.CurrentState.MainMode.Equals(MainMode.Relief) ||
                IoCContainer.CurrentState.MainMode.Equals(MainMode.Drainage))
            {
                elevation = pointElevation;
            }
            else
            {
                elevation = GetElevation();
            }
            // Clamps to ±29999. For example, 35000 becomes 29999, -40000 becomes -29999 and 120 is
            // kept.
            double newElevation = CheckElevation(elevation);
            Plane plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, newElevation));
            return SketchPlane.Create(_doc, plane);
        }

        private double CheckElevation(double elevation)
        {
            if (elevation > 29999)
            {
                return 29999;
            }

            if (elevation < -29999)
            {
                return -29999;
            }
            return elevation;
        }

        private double GetElevation()
        {
            // The element-based height is then pulled into the section box, and the result into
            // the scope box.
            double elevationFromElements = GetElevationFromElements();
            return CheckIsElevationInsideBox(elevationFromElements);
        }

        /// <summary>
        /// Check if elevation is inside section box
        /// </summary>
        /// <param name="elevation">Calculated elevation of all check-elements (referenced from GetElevationFromElements())</param>
        /// <returns>Checked Z point</returns>
        private double CheckIsElevationInsideBox(double elevation)
        {
            // The scope box check sees the section box result. For example, 60 against a section
            // box spanning Z 0..50 becomes 40, and that 40 then passes a scope box spanning
            // -10..100.
            double height = CheckForSectionBox(elevation);
            height = CheckForScopeBox(height);
            return height;
        }

        private double CheckForScopeBox(double newElevation)
        {
            if (!IsScopeBoxVisible())
            {
                return newElevation;
            }
            // The scope box is taken from the view's volume-of-interest parameter, and its extent
            // from its bounding box in this view.
            ElementId scopeboxElementId = _view3D.get_Parameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP).AsElementId();
            BoundingBoxXYZ boundingBoxXYZ = _doc.GetElement(scopeboxElementId).get_BoundingBox(_view3D);
            if (boundingBoxXYZ == null)
            {
                return newElevation;
            }

            double minZ = boundingBoxXYZ.Min.Z;
            double maxZ = boundingBoxXYZ.Max.Z;
            // The bounds are strict, so a value equal to minZ or maxZ counts as outside. With Z
            // 0..50, both 50 and 70 become 40.
            if (newElevation > minZ && newElevation < maxZ)
            {
                return newElevation;
            }
            return maxZ - 10.0;
        }
        
        private bool IsScopeBoxVisible()
        {
            return _view3D.get_Parameter(BuiltInParameter.VIEWER_VOLUME_OF_INTEREST_CROP).AsElementId()
                .Equals(ElementId.InvalidElementId) == false;
        }

        /// <summary>
        /// Check if elevation is inside section box
        /// </summary>
        /// <param name="elevation">Calculated elevation of all check-elements (referenced from GetElevationFromElements())</param>
        /// <returns>Checked Z point</returns>
        private double CheckForSectionBox(double elevation)
        {
            if (!IsSectionBoxVisible())
            {
                return elevation;
            }
            BoundingBoxXYZ sectionBox = GetSectionBox();
            if (sectionBox == null)
            {
                return elevation;
            }
            // Section box corners are in the box's own coordinates. Transform maps them to model
            // space before Z is compared.
            double minZ = sectionBox.Transform.OfPoint(sectionBox.Min).Z;
            double maxZ = sectionBox.Transform.OfPoint(sectionBox.Max).Z;
            if (elevation < maxZ && elevation > minZ)
            {
                return elevation;
            }
            return maxZ - 10;
        }



        /// <summary>
        /// Get section box
        /// </summary>
        private BoundingBoxXYZ GetSectionBox()
        {
            return _view3D.GetSectionBox();
        }

        /// <summary>
        /// Check if Section Box is visible
        /// </summary>
        private bool IsSectionBoxVisible()
        {
            return _view3D.IsSectionBoxActive;
        }

        /// <summary>
        /// Get Elevation from elements using "active topo item" or elements in current view
        /// </summary>
        /// <returns>Final elevation</returns>
        private double GetElevationFromElements()
        {
            // Without a usable topo element, the result is the top of all visible elements plus
            // 30.
            if (!IsTopoValid())
            {
                return GetMaxElevationOnView();
            }
            return GetElevationFromElementsAboveTopo();
        }

        private bool IsTopoValid()
        {
            // Usable only if the id is set, the element exists in this document and it is still a
            // valid object.
            ElementId topoId = IoCContainer.TopoManager.GetTopoId();
            if (!topoId.Equals(ElementId.InvalidElementId))
            {
                Element topoElement = _doc.GetElement(topoId);
                if (topoElement == null)
                {
                    return false;
                }
                return topoElement.IsValidObject;
            }
            return false;
        }

        /// <summary>
        /// Get Max elevation of elements using "active topo item" and BoundingBoxes
        /// </summary>
        /// <returns>Final elevation</returns>
        private double GetElevationFromElementsAboveTopo()
        {
            // Example: the merged topo box has Z 0..20 and the view maximum is 80. The box becomes
            // Z 0..80, and if the highest element inside tops out at 55, the result is 85.
            BoundingBoxXYZ boundingBox = CollectBBoxFromTopo();
            double maxElevationOnView = GetMaxElevationOnView();
            if (boundingBox == null)
            {
                return maxElevationOnView;
            }

            SetMaxElevationToBBox(boundingBox, maxElevationOnView);
            IList<Element> elementsInside = GetElementsInsideBBox(boundingBox);
            return GetMaxPointFromElements(elementsInside) + 30.0;
        }

        private BoundingBoxXYZ CollectBBoxFromTopo()
        {
            // Null boxes are dropped, and null is returned when none remain. Aggregate grows the
            // first remaining box in place and returns it as the union.
            var boundingBoxes = IoCContainer.TopoManager.GetTopoElement()
                .GetCommonBoundingBoxes(_view3D);

            List<BoundingBoxXYZ> valid = boundingBoxes.Where(x => x != null).ToList();
            
            if (!valid.Any())
                return null;

            return valid.Aggregate(ExpandToContain);
        }

        /// <summary>
        /// Widens bb on each axis just enough to include p.
        /// </summary>
        private void ExpandToContain(BoundingBoxXYZ bb, XYZ p)
        {
            bb.Min = new XYZ(
                Math.Min(bb.Min.X, p.X),
                Math.Min(bb.Min.Y, p.Y),
                Math.Min(bb.Min.Z, p.Z));

            bb.Max = new XYZ(
                Math.Max(bb.Max.X, p.X),
                Math.Max(bb.Max.Y, p.Y),
                Math.Max(bb.Max.Z, p.Z));
        }

        /// <summary>
        /// Includes both corners of other and returns bb itself. For example, (0,0,0)-(1,1,1) with
        /// (2,-1,0)-(3,0,5) becomes (0,-1,0)-(3,1,5).
        /// </summary>
        public BoundingBoxXYZ ExpandToContain(BoundingBoxXYZ bb, BoundingBoxXYZ other)
        {
            ExpandToContain(bb, other.Min);
            ExpandToContain(bb, other.Max);
            return bb;
        }

        /// <summary>
        /// Returns 0 when no element has a bounding box in this view; otherwise returns the highest
        /// top without any margin.
        /// </summary>
        private double GetMaxPointFromElements(IList<Element> elementsInside)
        {
            List<BoundingBoxXYZ> boundingBoxes = elementsInside
                .Select(s => s.get_BoundingBox(_view3D))
                .ToList();
            List<BoundingBoxXYZ> valid = boundingBoxes.Where(x => x != null).ToList();
            
            if (!valid.Any())
                return 0.0;

            List<BoundingBoxXYZ> projResult = valid;

            return projResult.Max(x => x.Max.Z);
        }

        private IList<Element> GetElementsInsideBBox(BoundingBoxXYZ bBox)
        {
            // Keeps non-type elements collected for this view that pass the shared bounding-box
            // filter, count as visible and intersect the box's outline.
            BoundingBoxIntersectsFilter boundingBoxIntersectsFilter = new BoundingBoxIntersectsFilter(new Outline(bBox.Min, bBox.Max));
            return new FilteredElementCollector(_doc, _view3D.Id)
                .WhereElementIsNotElementType()
                .Where(IoCContainer.FiltersFactory.IsElementsBoundingBoxProper)
                .Where(IsVisible)
                .Where(boundingBoxIntersectsFilter.PassesFilter)
                .ToList();
        }

        /// <summary>
        /// Only Max.Z changes, so the box keeps the topo footprint and floor but reaches up to the
        /// view maximum.
        /// </summary>
        private void SetMaxElevationToBBox(BoundingBoxXYZ bBox, double maxElevationOnView)
        {
            XYZ max = bBox.Max;
            XYZ newMax = new XYZ(max.X, max.Y, maxElevationOnView);
            bBox.Max = newMax;
        }

        /// <summary>
        /// Get Max elevation of elements using BoundingBoxes
        /// </summary>
        /// <returns>Final elevation</returns>
        private double GetMaxElevationOnView()
        {
            // Uses the same filters as GetElementsInsideBBox, but over the whole view.
            IEnumerable<BoundingBoxXYZ> boundingBoxes = new FilteredElementCollector(_doc, _view3D.Id)
                .WhereElementIsNotElementType()
                .Where(IoCContainer.FiltersFactory.IsElementsBoundingBoxProper)
                .Where(IsVisible)
                .Select(s => s.get_BoundingBox(_view3D));
            List<BoundingBoxXYZ> valid = boundingBoxes.Where(x => x != null).ToList();

            if (!valid.Any())
                return 0.0;

            List<BoundingBoxXYZ> projResult = valid;

            // Example: element tops at 12 and 48 give 78. With no boxes the result is 0, with no
            // margin.
            return projResult.Max(x => x.Max.Z) + 30.0;
        }

        private bool IsVisible(Element arg)
        {
            // While hidden elements are revealed, every element counts as visible.
            if (_view3D.IsInTemporaryViewMode(TemporaryViewMode.RevealHiddenElements))
            {
                return true;
            }
            return arg.IsHidden(_view3D) == false;
        }

        private IList<ElementId> CreateFakeElements()
        {
            // One point shape is created per coordinate, and their ids are kept for
            // DeleteFakeElements.
            IList<XYZ> coords = GetCoordinates();
            IEnumerable<Point> points = coords.Select(Point.Create);
            return points.Select(geomObject => IoCContainer.DirectShapeCreator.Create(geomObject, false)).ToList();
        }

        private IList<XYZ> GetCoordinates()
        {
            if (!IsSectionBoxVisible())
            {
                return GetDefaultCoordinates();
            }
            return GetCoordinatesFromSectionBox();
        }


        /// <summary>
        /// Create section box for "fake" design
        /// </summary>
        /// <returns>Section box of straight lines</returns>
        private IList<XYZ> GetCoordinatesFromSectionBox()
        {
            // Puts two points one unit inside the box along its diagonal, then maps them to model
            // space. For example, min (0,0,0) and max (3,4,0) give (0.6,0.8,0) and (2.4,3.2,0)
            // before the transform.
            BoundingBoxXYZ box = GetSectionBox();
            XYZ min = box.Min;
            XYZ max = box.Max;
            XYZ vector = (max - min).Normalize();
            return new List<XYZ>
            {
                min + vector * 1,
                max - vector * 1
            }.Select(box.Transform.OfPoint).ToList();
        }

        /// <summary>
        /// Create default section box for "fake" design
        /// </summary>
        /// <returns>Section box of straight lines</returns>
        private IList<XYZ> GetDefaultCoordinates()
        {
            // Six points on the axes at ±29999, the same limit CheckElevation uses.
            return new List<XYZ>
            {
                new XYZ(0.0, 0.0, -29999.0),
                new XYZ(-29999.0, 0.0, 0.0),
                new XYZ(0.0, 29999.0, 0.0),
                new XYZ(29999.0, 0.0, 0.0),
                new XYZ(0.0, -29999.0, 0.0),
                new XYZ(0.0, 0.0, 29999.0)
            };
        }


        private void SetNewStep()
        {
            // Without a level nothing is saved, so SetIniStep also does nothing.
            if (_workPlane == null)
            {
                return;
            }
            Parameter parameter = _workPlane.get_Parameter(BuiltInParameter.EXTENSION_LENGTH_BEYOND_GRIDS);
            _iniStep = parameter?.AsDouble();
            parameter?.Set(WorkPlaneGridStep);
        }

        private void SetIniStep()
        {
            // Restores only a value that SetNewStep actually read.
            if (!_iniStep.HasValue)
            {
                return;
            }
            if (_workPlane == null)
            {
                return;
            }
            Parameter parameter = _workPlane.get_Parameter(BuiltInParameter.EXTENSION_LENGTH_BEYOND_GRIDS);
            if (_iniStep != null)
            {
                parameter?.Set((double)_iniStep);
            }
        }

        private void ReturnIniPlane()
        {
            if (_iniSketchPlane == null)
            {
                return;
            }
            // If the view started with no sketch plane, the final plane stays assigned.
            _view3D.SketchPlane = _iniSketchPlane;
        }

        private void ResetOvverrideSettings()
        {
            if (_workPlane == null)
            {
                return;
            }
            // Needs a level, views that allow overrides, and settings saved by
            // OverrideSettingsForWorkPlane.
            if (!_view3D.AreGraphicsOverridesAllowed())
            {
                return;
            }
            if (_savedSettings == null)
            {
                return;
            }
            _view3D.SetElementOverrides(_workPlane.Id, _savedSettings);
        }

        /// <summary>
        /// Set bright color in work plane settings
        /// </summary>
        public void OverrideSettingsForWorkPlane()
        {
            if (_workPlane == null)
            {
                return;
            }
            // The current overrides are saved before InterfaceManager changes them, so Reset can
            // put them back.
            _savedSettings = _view3D.GetElementOverrides(_workPlane.Id);
            IoCContainer.InterfaceManager.SetSettingsForWorkPlane(_workPlane.Id, _view3D);
        }

        /// <summary>
        /// Hide work plane in view
        /// </summary>
        public void Hide()
        {
            // Any exception from hiding is ignored, so Hide never throws.
            try
            {
                _view3D.HideActiveWorkPlane();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Set default view settings (concerns work plane visbility)
        /// </summary>
        public void ResetViewSettings()
        {
            // Hides the view's level element only if it matches _workPlane, can be hidden and is
            // currently shown. Element ids are unique, so this is at most one element.
            IList<ElementId> workPlaneElements = GetWorkPlaneElements();
            if (!workPlaneElements.Any())
            {
                return;
            }
            _view3D.HideElements(workPlaneElements);
        }

        private IList<ElementId> GetWorkPlaneElements()
        {
            IEnumerable<Element> elements = new FilteredElementCollector(_doc, _view3D.Id)
                .OfCategory(BuiltInCategory.OST_Levels)
                .Where(x => _workPlane != null && x.Id.Equals(_workPlane.Id))
                .Where(x => x.CanBeHidden(_view3D))
                .Where(x => x.IsHidden(_view3D) == false);
            return elements.Select(s => s.Id).ToList();
        }

        /// <summary>
        /// Are we in fake mode?
        /// </summary>
        public bool IsActivated { get; private set; }

        /// <summary>
        /// Returns the first level element that depends on the view, or null if there is none.
        /// </summary>
        private Element GetWorkPlane(Autodesk.Revit.DB.View view)
        {
            return view.GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_Levels))
                .Select(_doc.GetElement)
                .FirstOrDefault();
        }

        public void DeleteFakeElements()
        {
            // Skips when no points were made; otherwise removes all of them in one Delete call.
            if (!_fakeElementIds.Any())
            {
                return;
            }
            _doc.Delete(_fakeElementIds);
        }
    }
}
