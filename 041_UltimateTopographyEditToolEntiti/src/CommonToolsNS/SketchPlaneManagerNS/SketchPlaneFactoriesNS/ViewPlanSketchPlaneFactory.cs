/*
 * Puts a horizontal sketch plane on a Revit plan view, shows it, and later puts the view back.
 * Activate assigns a tilted temporary plane and then the final horizontal plane, at either the
 * given elevation or one taken from the view range. It places temporary direct-shape points at
 * that plane's height, shows the work plane, deletes the points, and sets the work-plane grid step
 * to zero. The constructor keeps the view's starting sketch plane and its first dependent
 * reference-line element. Reset, SetIniStep and ResetOvverrideSettings use these kept values,
 * along with the saved grid step and overrides, to restore the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.SketchPlaneFactoriesNS
{
    internal class ViewPlanSketchPlaneFactory : ISketchPlaneFactory
    {
        private readonly ViewPlan _viewPlan;
        private readonly Document _doc;
        private readonly SketchPlane _iniSketchPlane;
        /// <summary>
        /// Radians, so the temporary normal is about (0.995, 0, -0.0998), almost along X. This
        /// makes the temporary plane nearly vertical.
        /// </summary>
        private const double Angle = -0.1;
        private IList<ElementId> _fakeElementIds;
        private OverrideGraphicSettings _savedSettings;
        /// <summary>
        /// Holds the grid step read just before SetNewStep overwrites it. It stays null when there
        /// is no work plane or no such parameter, and then SetIniStep does nothing.
        /// </summary>
        private double? _iniStep;
        /// <summary>
        /// Looked up once in the constructor and null when the view has no dependent reference
        /// line. In that case the grid-step and override methods return early.
        /// </summary>
        private readonly Element _workPlane;
        /// <summary>
        /// Distance from the origin of the default temporary points, used when the view is not
        /// cropped.
        /// </summary>
        private const double RevitMaxRadius = 29999;
        private const double WorkPlaneGridStep = 0;

        public bool IsActivated { get; private set; }

        public ViewPlanSketchPlaneFactory(ViewPlan viewPlan)
        {
            _viewPlan = viewPlan;
            // Kept before Activate replaces it so that Reset can assign it back.
            _iniSketchPlane = _viewPlan.SketchPlane;
            _doc = _viewPlan.Document;
            IsActivated = false;
            _workPlane = GetWorkPlane(_viewPlan);
        }

        private Element GetWorkPlane(View view)
        {
            return view
                .GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_CLines))
                .Select(_doc.GetElement)
                .FirstOrDefault();
        }

        public void Activate(double elevation)
        {
            SetFakePlane();
            IsActivated = true;
            SetFinalPlane(elevation);
            SetNewStep();
        }

        private void SetFakePlane()
        {
            SketchPlane sp;
            // A temporary plane through the origin with the tilted normal, assigned before the
            // final one.
            var plane = Plane.CreateByNormalAndOrigin(GetFakeNormal(), XYZ.Zero);
            sp = SketchPlane.Create(_doc, plane);
            _viewPlan.SketchPlane = sp;
        }

        private XYZ GetFakeNormal()
        {
            return new XYZ(Math.Cos(Angle), 0, Math.Sin(Angle)).Normalize();
        }

        private void SetFinalPlane(double elevation)
        {
            var sp = CreateFinalPlane(elevation);
            _viewPlan.SketchPlane = sp;
            // The points use the created plane's Z, which outside CrtTopoPts mode comes from the
            // view range rather than the elevation argument.
            _fakeElementIds = CreateFakeElements(sp.GetPlane().Origin.Z);
            ShowWorkPlane();
            DeleteFakeElements();
        }

        private SketchPlane CreateFinalPlane(double setElevation)
        {
            // In CrtTopoPts mode the passed elevation is used as is. Otherwise the top clip height
            // minus the configured offset is used.
            var elevation = GetSetElevationOrElevationFromRange(setElevation);
            var origin = new XYZ(0, 0, elevation);
            var plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, origin);
            return SketchPlane.Create(_doc, plane);
        }

        private double GetSetElevationOrElevationFromRange(double setElevation)
        {
            return IoCContainer.ResolveMain<CommonToolsNS.CurrentStateNS.ICurrentState>().MainMode.Equals(MainMode.CrtTopoPts)
                ? setElevation
                : GetElevationFromRange() - Config.Defaults.OffsetElev;
        }

        private double GetElevationFromRange()
        {
            var viewRange = _viewPlan.GetViewRange();
            var level = _doc.GetElement(viewRange.GetLevelId(PlanViewPlane.TopClipPlane)) as Level;
            // Returns 0 when the top clip plane's level id does not resolve to a Level.
            if (level == null) return 0;
            var baseElevation = level.ProjectElevation;
            var offset = viewRange.GetOffset(PlanViewPlane.TopClipPlane);
            // Example: a level at project elevation 10 with a top offset of 4 gives 14.
            return baseElevation + offset;
        }

        private void ShowWorkPlane()
        {
            _viewPlan.ShowActiveWorkPlane();
        }

        private void DeleteFakeElements()
        {
            // With an empty list no Delete call is made.
            if (_fakeElementIds.Any().Equals(false)) return;
            _doc.Delete(_fakeElementIds);
        }

        private IList<ElementId> CreateFakeElements(double elevation)
        {
            var coords = GetCoords(elevation);
            var points = coords.Select(Point.Create);
            // Each point becomes its own direct shape, and the returned ids are what
            // DeleteFakeElements removes.
            return points.Select(geomObject => IoCContainer.DirectShapeCreator.Create(geomObject, false)).ToList();
        }

        private IList<XYZ> GetCoords(double elevation)
        {
            return IsViewCrop() ? GetCoordsOfCropBox(elevation) : GetDefaultCoords(elevation);
        }

        private bool IsViewCrop()
        {
            // A value of 1 selects the crop-box points; any other value falls back to the four
            // default points.
            return _viewPlan.get_Parameter(BuiltInParameter.VIEWER_CROP_REGION).AsInteger() == 1;
        }

        private IList<XYZ> GetCoordsOfCropBox(double elevation)
        {
            var bb = _viewPlan.CropBox;
            // This is the unit vector along the crop box diagonal. Each corner is moved 5 units
            // inward along it, and both points are then placed at the given elevation.
            var norm = (bb.Max - bb.Min).Normalize();
            return new List<XYZ>
                {
                    bb.Min + norm * 5,
                    bb.Max - norm * 5
                }
                .Select(s => new XYZ(s.X, s.Y, elevation))
                .ToList();
        }

        private IList<XYZ> GetDefaultCoords(double elevation)
        {
            // The points lie on the ends of the X and Y axes, each at RevitMaxRadius from the Z
            // axis.
            var coords = new List<XYZ>
            {
                new XYZ(-RevitMaxRadius, 0, elevation),
                new XYZ(0, RevitMaxRadius, elevation),
                new XYZ(RevitMaxRadius, 0, elevation),
                new XYZ(0, -RevitMaxRadius, elevation)
            };

            return coords.Select(CutForLength).ToList();
        }

        private XYZ CutForLength(XYZ point)
        {
            // Scales the whole vector so its length becomes RevitMaxRadius. At elevation 0 the
            // length already equals it, so k is 1.
            var k = RevitMaxRadius / point.GetLength();
            return point * k;
        }

        private void SetNewStep()
        {
            if (_workPlane == null) return;
            var param = _workPlane.get_Parameter(BuiltInParameter.RASTER_PARAM_PLANEGRID_INCR);
            _iniStep = param?.AsDouble();
            // The null-conditional calls skip both the read and the write when the parameter is
            // missing.
            param?.Set(WorkPlaneGridStep);
        }

        public void Reset()
        {
            // With no starting sketch plane, nothing is restored, including the grid step and the
            // overrides.
            if (this._iniSketchPlane is null)
            {
                return;
            }

            _viewPlan.SketchPlane = _iniSketchPlane;
            _viewPlan.HideActiveWorkPlane();
            SetIniStep();
            ResetOvverrideSettings();
        }

        private void SetIniStep()
        {
            // Without a saved step the grid increment is left as Activate set it.
            if (_iniStep.HasValue.Equals(false)) return;
            if (_workPlane == null) return;
            var param = _workPlane.get_Parameter(BuiltInParameter.RASTER_PARAM_PLANEGRID_INCR);
            if (_iniStep.HasValue)
            {
                param?.Set(_iniStep.Value);
            }
        }

        private void ResetOvverrideSettings()
        {
            if (_workPlane == null) return;
            // Overrides are put back only if the view allows them and OverrideSettingsForWorkPlane
            // saved them earlier.
            if (_viewPlan.AreGraphicsOverridesAllowed().Equals(false)) return;
            if (_savedSettings == null) return;
            _viewPlan.SetElementOverrides(_workPlane.Id, _savedSettings);
        }

        public void OverrideSettingsForWorkPlane()
        {
            if (_workPlane == null) return;
            // Saved before the interface manager changes them so that ResetOvverrideSettings can
            // reapply them.
            _savedSettings = _viewPlan.GetElementOverrides(_workPlane.Id);
            IoCContainer.InterfaceManager.SetSettingsForWorkPlane(_workPlane.Id, _viewPlan);
        }

        public void Hide()
        {
            // Any exception from hiding the work plane is swallowed, so Hide never throws.
            try
            {
                _viewPlan.HideActiveWorkPlane();
            }
            catch
            {
                // ignored
            }
        }

        public void ResetViewSettings()
        {
            // Hides the other reference lines in the view and leaves the work plane itself
            // visible.
            var elements = GetWorkPlaneElements();
            if (elements.Any().Equals(false)) return;
            _viewPlan.HideElements(elements);
        }

        private IList<ElementId> GetWorkPlaneElements()
        {
            // Collects the view's reference lines other than the work plane that can be hidden and
            // are still visible; when _workPlane is null, none is excluded.
            return new FilteredElementCollector(_doc, _viewPlan.Id)
                .OfCategory(BuiltInCategory.OST_CLines)
                .Where(x => _workPlane == null || !x.Id.Equals(_workPlane.Id))
                .Where(x => x.CanBeHidden(_viewPlan))
                .Where(x => !x.IsHidden(_viewPlan))
                .Select(s => s.Id)
                .ToList();
        }
    }
}
