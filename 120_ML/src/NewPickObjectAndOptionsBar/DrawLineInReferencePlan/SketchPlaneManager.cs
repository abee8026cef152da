/*
 * Keeps one sketch-plane factory per view, chosen by view type, and drives it through hide,
 * activate, override and reset steps. Each step commits in its own transaction. Init must run
 * before Activate or Reset: it captures the active document and empties the per-view cache. While
 * the view-change handler is enabled, switching views sets the escape sender to User and cancels
 * the current selection.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using ML.NewPickObjectAndOptionsBar.Handlers;

namespace ML.NewPickObjectAndOptionsBar.DrawLineInReferencePlan
{
    using View = Autodesk.Revit.DB.View;
    public class SketchPlaneManager
    {
        private readonly DrawLineState _currentState;
        private readonly InterfaceManager _interfaceManager;
        private readonly FiltersFactory _filtersFactory;
        private readonly DirectShapeCreator _directShapeCreator;
        private UIDocument _uiDocument;
        private Document _document;
        /// <summary>
        /// Keyed by view id and rebuilt empty by Init. Values can be null for unsupported views,
        /// and Activate and Reset skip those.
        /// </summary>
        private Dictionary<ElementId, ISketchPlaneFactory> _viewSketchPlanes;

        public SketchPlaneManager(DrawLineState currentState, InterfaceManager interfaceManager, DirectShapeCreator directShapeCreator, FiltersFactory filtersFactory)
        {
            _currentState = currentState;
            _interfaceManager = interfaceManager;
            _directShapeCreator = directShapeCreator;
            _filtersFactory = filtersFactory;
        }

        public void Init(UIApplication uiApp)
        {
            SetDocument(uiApp);
            _viewSketchPlanes = new Dictionary<ElementId, ISketchPlaneFactory>();
        }

        private void SetDocument(UIApplication a)
        {
            _uiDocument = a.ActiveUIDocument;
            _document = a.ActiveUIDocument.Document;
        }


        /// <summary>
        /// Sets EscSender to User before cancelling, so code reading the shared state sees the
        /// interruption as coming from the user.
        /// </summary>
        private void ViewActivated(object sender, ViewActivatedEventArgs e)
        {
            _currentState.EscSender = EscSender.User;
            WindowHandlers.CancelSelection();
        }

        /// <summary>
        /// 3D views get a View3DSketchPlaneFactory and plan views a ViewPlanSketchPlaneFactory; any
        /// other view type gets null.
        /// </summary>
        private ISketchPlaneFactory GetViewFactory(View view)
        {
            var is3DView = view as View3D;
            if (is3DView != null)
            {
                return new View3DSketchPlaneFactory(is3DView, _filtersFactory, _directShapeCreator, _interfaceManager);
            }
            var viewPlan = view as ViewPlan;
            var isNotPlan = viewPlan == null;
            return isNotPlan ? null : new ViewPlanSketchPlaneFactory(viewPlan,_interfaceManager,_directShapeCreator);
        }

        public void Activate(bool maxElevationNeeded)
        {
            // Uses the active graphical view's cached factory, or creates one the first time that
            // view is seen.
            var viewFactory = GetCurrentViewFactory();
            var isFactoryNull = viewFactory == null;
            if (isFactoryNull)
            {
                return;
            }
            // The hide, activate and override steps run only when the factory reports IsActivated
            // as false. ResetViewSettings runs on every call that finds a factory.
            var isActivated = !viewFactory.IsActivated;
            if (isActivated)
            {
                Hide(viewFactory);
                Activate(viewFactory, maxElevationNeeded);
                OverrideSettingsForWorkPlane(viewFactory);
            }
            ResetViewSettings(viewFactory);
        }

        private void Hide(ISketchPlaneFactory viewFactory)
        {
            using var transaction = new Transaction(_document);
            transaction.Start("SketchPlaneManager/Hide");
            viewFactory.Hide();
            transaction.Commit();
        }

        private void ResetViewSettings(ISketchPlaneFactory viewFactory)
        {
            using var transaction = new Transaction(_document);
            transaction.Start("SketchPlaneManager/ResetViewSettings");
            viewFactory.ResetViewSettings();
            transaction.Commit();
        }

        private ISketchPlaneFactory GetCurrentViewFactory()
        {
            // The ContainsKey check keeps AddNewViewFactory from adding a duplicate key.
            var currentViewFactory = _viewSketchPlanes.ContainsKey(_uiDocument.ActiveGraphicalView.Id) ? GetExistingViewFactory(_uiDocument.ActiveGraphicalView) : AddNewViewFactory(_uiDocument.ActiveGraphicalView);
            return currentViewFactory;
        }

        private ISketchPlaneFactory AddNewViewFactory(View view)
        {
            var viewFactory = GetViewFactory(view);
            // A null factory is stored too, so an unsupported view is not evaluated again. Add
            // throws if the id is already present, so callers check the id is not stored yet.
            _viewSketchPlanes.Add(view.Id, viewFactory);
            return viewFactory;
        }

        private ISketchPlaneFactory GetExistingViewFactory(View view)
        {
            // Returns null both for an unknown id and for a stored null factory.
            var viewFactory = _viewSketchPlanes.ContainsKey(view.Id) ? _viewSketchPlanes[view.Id] : null;
            return viewFactory;
        }

        private void OverrideSettingsForWorkPlane(ISketchPlaneFactory viewFactory)
        {
            using var transaction = new Transaction(_document);
            transaction.Start("SketchPlaneManager/OverrideSettingsForWorkPlane");
            viewFactory.OverrideSettingsForWorkPlane();
            transaction.Commit();
        }
        
        private void Activate(ISketchPlaneFactory viewFactory, bool maxElevationNeeded)
        {
            using Transaction t = new Transaction(_document);
            t.Start("SketchPlaneManager/OverrideSettingsForWorkPlane");
            viewFactory.Activate(maxElevationNeeded);
            t.Commit();
        }

        public void Reset()
        {
            // Opens no transaction of its own; the shown caller,
            // DeleteSketchPlaneIfExecutionEscape, wraps this call in one.
            foreach (var viewFactory in _viewSketchPlanes.Values)
            {
                var isFactoryValid = viewFactory != null;
                if (isFactoryValid)
                {
                    viewFactory.Reset();
                }
                
            }
        }

        public void EnableViewChangeHandler(UIApplication uiApp)
        {
            // Each Enable should be paired with a Disable, because subscribing twice makes the
            // handler run twice for each view activation.
            uiApp.ViewActivated += ViewActivated;
        }

        public void DisableViewChangeHandler(UIApplication uiApp)
        {
            uiApp.ViewActivated -= ViewActivated;
        }
    }
}
