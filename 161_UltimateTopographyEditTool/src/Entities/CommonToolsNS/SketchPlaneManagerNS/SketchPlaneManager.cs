/*
 * Sets up a working sketch plane at a given elevation in the active Revit view, and intersects
 * lines with that view's sketch plane. A factory is picked by view type and cached by view id.
 * Activate skips views whose plane already carries a stored mark. Otherwise it hides, overrides
 * settings, sets the new plane and marks it, each in its own transaction, and then resets view
 * settings. Init must run before Activate or Reset, because it captures the document and creates
 * the cache.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.ExpandedWorkPlaneMarkStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS.SketchPlaneFactoriesNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SketchPlaneManagerNS
{
    internal class SketchPlaneManager : ISketchPlaneManager
    {
        private readonly ICurrentState _currentState;
        private readonly IPressKey _pressKey;
        private readonly IExpandedWorkPlaneMarkStorage _expandedWorkPlaneMarkStorage;

        private UIDocument _uiDoc;
        private Document _doc;
        /// <summary>
        /// Cache of factories keyed by view id. A value is null when GetFactory had no match for
        /// the view type, and Reset skips those.
        /// </summary>
        private Dictionary<ElementId, ISketchPlaneFactory> _dict;

        public SketchPlaneManager(
            ICurrentState currentState,
            IPressKey pressKey,
            IExpandedWorkPlaneMarkStorage expandedWorkPlaneMarkStorage)
        {
            _currentState = currentState;
            _pressKey = pressKey;
            _expandedWorkPlaneMarkStorage = expandedWorkPlaneMarkStorage;
        }

        /// <summary>
        /// Calling Init again replaces the cache, so factories made for the previous document are
        /// dropped and are never reset through Reset.
        /// </summary>
        public void Init(UIApplication uiApp)
        {
            SetVariables(uiApp);
            _dict = new Dictionary<ElementId, ISketchPlaneFactory>();
        }

        private void SetVariables(UIApplication uiApp)
        {
            _uiDoc = uiApp.ActiveUIDocument;
            _doc = uiApp.ActiveUIDocument.Document;
        }

        /// <summary>
        /// Runs on every view switch while subscribed. Esc is sent only after one of the four post
        /// actions listed below, and the state is moved to PlanUpdated first.
        /// </summary>
        private void ActivateWorkPlane(object sender, ViewActivatedEventArgs e)
        {
            if (!IsProperModeToSendEscWhileViewChange()) return;

            _currentState.PostAction = PostAction.PlanUpdated;
            _pressKey.Esc();
        }

        private bool IsProperModeToSendEscWhileViewChange()
        {
            return _currentState.PostAction.Equals(PostAction.BreaklineCreated)
                || _currentState.PostAction.Equals(PostAction.FeaturLineCreated)
                || _currentState.PostAction.Equals(PostAction.ToposolidCreated)
                || (_currentState.PostAction.Equals(PostAction.TopographyModified));
        }
        /// <summary>
        /// A view that is not 3D, plan or section gives null, and Activate then does nothing.
        /// </summary>
        private ISketchPlaneFactory GetFactory(View view) => view switch
        {
            View3D view3D => new View3DSketchPlaneFactory(view3D),
            ViewPlan viewPlan => new ViewPlanSketchPlaneFactory(viewPlan),
            ViewSection viewSection => new ViewSectionPlaneFactory(viewSection),
            _ => null,
        };

        /// <summary>
        /// Takes the first sketch plane element that depends on the view, or null when there is
        /// none.
        /// </summary>
        private Element GetWorkPlane(View view)
        {
            return view
                .GetDependentElements(new ElementCategoryFilter(BuiltInCategory.OST_SketchPlanes))
                .Select(_doc.GetElement)
                .FirstOrDefault();
        }

        public void Activate(double elevation)
        {
            // A plane that is already marked means the setup below was done before, so the whole
            // call is skipped.
            if (IsAlreadyExpanded()) return;

            // Null factories are cached too, so for an unsupported view GetAlreadyCreatedFactory
            // returns null every time and CreateNew runs again on each call.
            var factory = GetOrCreateFactory(_uiDoc.ActiveGraphicalView);

            if (factory == null) return;
            if (!factory.IsActivated)
            {
                HideWorkPlane(factory);
                OverrideSettings(factory);
                SetNewWorkPlane(factory, elevation);
                // Marking runs after SetNewWorkPlane, so GetWorkPlane looks up the plane in its
                // state after that step.
                MarkWorkingPlane();
            }

            // This runs on every call that gets this far, even when the factory was already
            // activated.
            OverrideVisibilityOfAnotherPlanes(factory);
        }

        private bool IsAlreadyExpanded()
        {
            var currentWorkPlane = GetWorkPlane(_uiDoc.ActiveGraphicalView);

            if (currentWorkPlane is null) return false;

            return _expandedWorkPlaneMarkStorage.IsMarked(currentWorkPlane);
        }

        private void MarkWorkingPlane()
        {
            var currentWorkPlane = GetWorkPlane(_uiDoc.ActiveGraphicalView);

            if (currentWorkPlane is null) return;

            // Mark is wrapped in its own transaction, like each of the other factory steps.
            using (var transaction = new Transaction(_doc))
            {
                transaction.Start("Mark workplane");
                _expandedWorkPlaneMarkStorage.Mark(currentWorkPlane);
                transaction.Commit();
            }
        }

        private void HideWorkPlane(ISketchPlaneFactory factory)
        {
            using (var transaction = new Transaction(_doc))
            {
                transaction.Start("Hide elements from factory");
                factory.Hide();
                transaction.Commit();
            }
        }

        private void OverrideVisibilityOfAnotherPlanes(ISketchPlaneFactory factory)
        {
            using (var transaction = new Transaction(_doc))
            {
                transaction.Start("Override visibility of workplanes");
                factory.ResetViewSettings();
                transaction.Commit();
            }
        }

        private ISketchPlaneFactory GetOrCreateFactory(View view)
        {
            var factory = GetAlreadyCreatedFactory(view);

            if (factory == null)
                factory = CreateNew(view);
            return factory;
        }

        private ISketchPlaneFactory CreateNew(View view)
        {
            var factory = GetFactory(view);

            // The overwrite branch is reached only when the stored value was null, since
            // GetOrCreateFactory calls this only after the lookup returned null.
            if (!_dict.ContainsKey(view.Id))
                _dict.Add(view.Id, factory);
            else
                _dict[view.Id] = factory;

            return factory;
        }

        private ISketchPlaneFactory GetAlreadyCreatedFactory(View view)
        {
            if (!_dict.ContainsKey(view.Id))
                return null;

            return _dict[view.Id];
        }

        private void OverrideSettings(ISketchPlaneFactory factory)
        {
            using (var transaction = new Transaction(_doc))
            {
                transaction.Start("Override Settings for workplane");
                factory.OverrideSettingsForWorkPlane();
                transaction.Commit();
            }
        }

        private void SetNewWorkPlane(ISketchPlaneFactory factory, double elevation)
        {
            using (var transaction = new Transaction(_doc))
            {
                transaction.Start("Set new work plane");
                factory.Activate(elevation);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Resets each non-null cached factory but keeps the cache, so the same factories are
        /// reused on later Activate calls.
        /// </summary>
        public void Reset()
        {
            foreach (var item in _dict.Values)
            {
                if (item is null)
                    continue;

                item.Reset();
            }
        }

        /// <summary>
        /// Each call adds one more subscription, and each DisableViewChangeHandler call removes
        /// one.
        /// </summary>
        public void EnableViewChangeHandler(UIApplication uiApp)
        {
            if (uiApp is null) return;
            uiApp.ViewActivated += ActivateWorkPlane;
        }

        public void DisableViewChangeHandler(UIApplication uiApp)
        {
            if (uiApp is null) return;
            uiApp.ViewActivated -= ActivateWorkPlane;
        }

        /// <summary>
        /// Treats direction as a line through origin and returns where it meets the active view's
        /// sketch plane, or null when there is no plane or the line is parallel to it.
        /// </summary>
        public XYZ IntersectRayWithPlane(XYZ origin, XYZ direction)
        {
            var currentView = _uiDoc.ActiveGraphicalView;
            Plane currentPlane = currentView?.SketchPlane?.GetPlane();
            if (currentPlane == null) return null;
            var transform = CreateTransformFromPlane(currentPlane);
            // Both points are moved into plane-local coordinates, where the plane is z = 0.
            double zOrigin = transform.OfPoint(origin).Z;
            double zDirection = transform.OfPoint(origin + direction).Z;

            // 10E-6 is 1e-5. A local height change smaller than that means the line is treated as
            // parallel.
            if (Math.Abs(zOrigin - zDirection) < 10E-6)
                return null;

            // Linear interpolation to local z = 0. For example, if origin is at local z 5 and
            // origin + direction is at z 3, then ratio = -5 / (3 - 5) = 2.5. The ratio can be
            // negative, which gives a point behind origin.
            var ratio = (0 - zOrigin) / (zDirection - zOrigin);
            return origin + direction * ratio;
        }

        /// <summary>
        /// Builds the plane-to-world frame from normalized axes and returns its inverse, which maps
        /// world points into plane coordinates.
        /// </summary>
        private Transform CreateTransformFromPlane(Plane plane)
        {
            var transform = Transform.Identity;
            transform.Origin = plane.Origin;
            transform.BasisX = plane.XVec.Normalize();
            transform.BasisY = plane.YVec.Normalize();
            transform.BasisZ = plane.Normal.Normalize();
            return transform.Inverse;
        }

    }
}
