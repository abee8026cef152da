using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan
{
    /// <summary>
    /// The 3D view's counterpart of ViewPlanSketchPlaneFactory: puts a horizontal work plane just above
    /// (or below) what the view shows, within its section box, and Reset puts back the view's sketch
    /// plane and the section box it changed.
    /// </summary>
    public class View3DSketchPlaneFactory : ISketchPlaneFactory
    {
        private readonly View3D _view;
        private readonly Document _doc;
        private readonly SketchPlane _initialSketchPlane;
        private readonly Element _sectionBox;
        private readonly FiltersFactory _filtersFactory;
        private readonly DirectShapeCreator _directShapeCreator;
        private readonly InterfaceManager _interfaceManager;
        private OverrideGraphicSettings _initialOverrides;
        private double? _initialBottomOffset;
        private bool _isActivated;

        public View3DSketchPlaneFactory(View3D view3D, FiltersFactory filtersFactory, DirectShapeCreator directShapeCreator, InterfaceManager interfaceManager)
        {
            _view = view3D;
            _doc = view3D.Document;
            _initialSketchPlane = view3D.SketchPlane;
            _sectionBox = view3D.GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_Viewers))
                .Select(_doc.GetElement).FirstOrDefault();
            _filtersFactory = filtersFactory;
            _directShapeCreator = directShapeCreator;
            _interfaceManager = interfaceManager;
            _isActivated = false;
        }

        public bool IsActivated => _isActivated;

        public void Activate(bool maxElevationNeeded)
        {
            var elevation = ClipToSectionBox(maxElevationNeeded ? GetMaxElevation() : GetMinElevation());
            var plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, elevation));
            _view.SketchPlane = SketchPlane.Create(_doc, plane);
            _view.ShowActiveWorkPlane();
            // The section box's bottom is lowered to the plane's height, so the plane is not cut away.
            var bottomOffset = _sectionBox?.get_Parameter(BuiltInParameter.VIEWER_BOUND_OFFSET_BOTTOM);
            _initialBottomOffset = bottomOffset?.AsDouble();
            bottomOffset?.Set(0);
            _isActivated = true;
        }

        /// <summary>
        /// One foot above the highest box of the elements the view shows.
        /// </summary>
        public static double GetMaxElevationOnView(Document doc, View3D view)
        {
            var filter = new FiltersFactory();
            return GetVisibleBoxes(doc, view, filter).Max(b => b.Max.Z) + 1;
        }

        private double GetMaxElevation() => GetVisibleBoxes(_doc, _view, _filtersFactory).Max(b => b.Max.Z) + 1;

        private double GetMinElevation() => GetVisibleBoxes(_doc, _view, _filtersFactory).Min(b => b.Min.Z) - 1;

        private static IList<BoundingBoxXYZ> GetVisibleBoxes(Document doc, View3D view, FiltersFactory filter)
        {
            return new FilteredElementCollector(doc, view.Id).WhereElementIsNotElementType()
                .Where(filter.IsElementsBoundingBoxProper)
                .Where(e => view.IsInTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate) || !e.IsHidden(view))
                .Select(e => e.get_BoundingBox(view))
                .Where(b => b != null)
                .ToList();
        }

        /// <summary>
        /// With an active section box, a height outside it is taken just under the box's top.
        /// </summary>
        private double ClipToSectionBox(double elevation)
        {
            if (!_view.IsSectionBoxActive)
                return elevation;
            var box = _view.GetSectionBox();
            var lower = box.Transform.OfPoint(box.Min).Z;
            var upper = box.Transform.OfPoint(box.Max).Z;
            return elevation > lower && elevation < upper ? elevation : upper - 0.01;
        }

        public void Reset()
        {
            _view.SketchPlane = _initialSketchPlane;
            if (_sectionBox != null && _view.AreGraphicsOverridesAllowed() && _initialOverrides != null)
                _view.SetElementOverrides(_sectionBox.Id, _initialOverrides);
            _view.HideActiveWorkPlane();
            var bottomOffset = _sectionBox?.get_Parameter(BuiltInParameter.VIEWER_BOUND_OFFSET_BOTTOM);
            if (_initialBottomOffset.HasValue && bottomOffset != null)
                bottomOffset.Set(_initialBottomOffset.Value);
        }

        public void OverrideSettingsForWorkPlane()
        {
            if (_sectionBox == null)
                return;
            _initialOverrides = _view.GetElementOverrides(_sectionBox.Id);
            _interfaceManager.SetSettingsForWorkPlane(_sectionBox.Id, _view);
        }

        public void Hide()
        {
            _view.HideActiveWorkPlane();
        }

        /// <summary>
        /// Hides the other section boxes and viewers the view shows.
        /// </summary>
        public void ResetViewSettings()
        {
            var viewers = new FilteredElementCollector(_doc, _view.Id).OfCategory(BuiltInCategory.OST_Viewers)
                .Where(e => _sectionBox == null || !e.Id.Equals(_sectionBox.Id))
                .Where(e => e.CanBeHidden(_view) && !e.IsHidden(_view))
                .Select(e => e.Id)
                .ToList();
            if (viewers.Any())
                _view.HideElements(viewers);
        }
    }
}
