/*
 * Runs one properties-editing session of the toposolid tool in Revit. It shows a properties view
 * filled with either the remembered or the freshly computed values, disables the main window, and
 * then blocks in a picking loop until one of the view's handlers sends Esc. When the loop ends,
 * the main window is re-enabled unless the mode is Repeating. The view values are then either
 * remembered for a restart (Repeating) or saved together with the sketch preview level in one
 * transaction. ICurrentState carries the shared state: EscSender tells the loop who ended it, and
 * MainMode picks the outcome.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Linq;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.IsPointInsideDefinerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.TypePropertiesViewNS;

namespace UltimateTopographyEditTool.Entities.MainPropertiesNS
{
    internal class MainPropertiesProvider : IMainPropertiesProvider
    {
        private readonly ICurrentState _currentState;
        private readonly IPressKey _pressKey;
        private readonly IPropertiesManager _propertiesManager;
        private UIDocument _uiDoc;
        private IToposolidPropertiesView _toposolidPropertiesView;
        private readonly IMainViewModelManager _mainViewModelManager;
        private readonly ISketchPreviewCreator _sketchPreviewCreator;
        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly IIsPointInsideDefiner _isPointInsideDefiner;
        private readonly IFiltersFactory _filtersFactory;

        private Document _doc;
        /// <summary>
        /// Filled only when a session ends in Repeating mode. GetLastSelectedTypeId reads it, and
        /// the next restart shows it again in the view.
        /// </summary>
        private ToposolidPropertiesBase _lastViewBaseProperties;
        /// <summary>
        /// Set at the end of Start when the mode is Repeating, so the next ShowPropertiesWindow
        /// reuses _lastViewBaseProperties. GetProperties clears it after one use.
        /// </summary>
        private bool _isRetstart;

        public MainPropertiesProvider(ICurrentState currentState, IPressKey pressKey,
            IPropertiesManager propertiesManager, IToposolidPropertiesView toposolidPropertiesView,
            IMainViewModelManager mainViewModelManager, ISketchPreviewCreator sketchPreviewCreator,
            ITopoPointsCollector topoPointsCollector, IIsPointInsideDefiner isPointInsideDefiner,
            IFiltersFactory filtersFactory)
        {
            _filtersFactory = filtersFactory;
            _currentState = currentState;
            _pressKey = pressKey;
            _propertiesManager = propertiesManager;
            _toposolidPropertiesView = toposolidPropertiesView;
            _mainViewModelManager = mainViewModelManager;
            _topoPointsCollector = topoPointsCollector;
            _isPointInsideDefiner = isPointInsideDefiner;
            _sketchPreviewCreator = sketchPreviewCreator;
        }

        /// <summary>
        /// Clears the restart flag so the next Start recomputes properties instead of reusing the
        /// last view values.
        /// </summary>
        public void Init()
        {
            _isRetstart = false;
        }

        /// <summary>
        /// The steps must run in this order: the document handles are captured first, the picking
        /// loop blocks until an Esc handler sets MainMode, and only after that are the restart flag
        /// and ApplyProperties able to read the final mode.
        /// </summary>
        public void Start(UIApplication uiApplication)
        {
            Initialise(uiApplication);
            ShowPropertiesWindow();
            DisableMainWondow();
            StartFakePicking();
            EnableWindow();
            _isRetstart = _currentState.MainMode.Equals(MainMode.Repeating);
            ApplyProperties();
        }

        /// <summary>
        /// Returns InvalidElementId until a Repeating session has stored properties with a non-null
        /// TypeId.
        /// </summary>
        public ElementId GetLastSelectedTypeId()
        {
            if (_lastViewBaseProperties?.TypeId != null)
            {
                return _lastViewBaseProperties?.TypeId;
            }
            return ElementId.InvalidElementId;
        }

        private void ApplyProperties()
        {
            // In Repeating mode the values are stored without checking IsSucceed and nothing is
            // written. In any other mode, a failed read leaves the document untouched.
            ToposolidProperties commonViewProperties = _toposolidPropertiesView.Get();

            if (_currentState.MainMode.Equals(MainMode.Repeating))
            {
                _lastViewBaseProperties = commonViewProperties.ToToposolidProperiesBase();
                return;
            }

            if (!commonViewProperties.IsSucceed)
            {
                return;
            }

            ToposolidPropertiesBase toposolidProperties = commonViewProperties.ToToposolidProperiesBase();
            // Saving the properties and setting the level share one transaction, so both are
            // committed together under the name "Topo: Properties".
            using (Transaction t = new Transaction(_doc))
            {
                t.Start("Topo: Properties");
                _propertiesManager.SaveProperties(toposolidProperties);
                _sketchPreviewCreator.SetLevel(toposolidProperties.LevelId);
                t.Commit();
            }
        }

        private void ShowPropertiesWindow()
        {
            // Handlers are removed before being added, so each run keeps a single subscription.
            _toposolidPropertiesView.ViewClosing -= SendEscForClosing;
            _toposolidPropertiesView.ViewClosing += SendEscForClosing;

            ToposolidPropertiesBase toposolidProperties = GetProperties();
            _toposolidPropertiesView.Show(toposolidProperties.ToViewProperties());
            _toposolidPropertiesView.EditTypePushed -= SendEscForEditType;
            _toposolidPropertiesView.EditTypePushed += SendEscForEditType;
        }

        /// <summary>
        /// On a restart the remembered values are returned once. Otherwise the current properties
        /// are copied and their minimum elevation and offset are recalculated from the topo points
        /// that fall within the sketch.
        /// </summary>
        private ToposolidPropertiesBase GetProperties()
        {
            if (_isRetstart)
            {
                _isRetstart = false;
                return _lastViewBaseProperties;
            }

            ToposolidPropertiesBase toposolidPropertiesBase = _propertiesManager.GetCurrentProperties().Copy();
            List<XYZ> points = _topoPointsCollector.GetAllPoints().Select(s => s.XYZPoint).ToList();
            IList<Curve> sketchCurves = _sketchPreviewCreator.GetCurves();
            IList<XYZ> pointsInside = GetPointsInsideSketch(points, sketchCurves);
            toposolidPropertiesBase.RecalculateMinElevationAndOffset(pointsInside);
            return toposolidPropertiesBase;
        }

        private IList<XYZ> GetPointsInsideSketch(List<XYZ> points, IList<Curve> sketchCurves)
        {
            // With no sketch curves every collected point counts. Otherwise the definer keeps only
            // the points inside or on the sketch border.
            if (!sketchCurves.Any())
            {
                return points;
            }
            return _isPointInsideDefiner.GetPointsInsideOrOnBorderWithPointChangeElevation(points, sketchCurves);
        }

        /// <summary>
        /// Marks this Esc as sent by the properties view so the picking loop exits. Switching to
        /// Repeating makes Start keep the main window disabled, store the view values and flag a
        /// restart.
        /// </summary>
        private void SendEscForEditType()
        {
            _currentState.EscSender = EscSender.TPP;
            _pressKey.Esc();
            _currentState.MainMode = MainMode.Repeating;
        }

        /// <summary>
        /// Ends the picking loop the same way, but resets MainMode and PostAction to None. Start
        /// then re-enables the main window and saves the view values if the read succeeded.
        /// </summary>
        private void SendEscForClosing()
        {
            _currentState.EscSender = EscSender.TPP;
            _pressKey.Esc();
            _currentState.PostAction = PostAction.None;
            _currentState.MainMode = MainMode.None;
        }

        private void EnableWindow()
        {
            // In Repeating mode the main window stays disabled for the restart that follows.
            if (_currentState.MainMode.Equals(MainMode.Repeating))
            {
                return;
            }
            _mainViewModelManager.SetViewEnabled(true);
        }

        private void StartFakePicking()
        {
            // Reset here so that a sender left over from an earlier run cannot end the loop on the
            // first exception.
            _currentState.EscSender = EscSender.None;
            while (IsMainWindowActive())
            {
                try
                {
                    // The empty selection filter makes nothing pickable, so this call only holds
                    // Revit in a pick state until it throws.
                    _uiDoc.Selection.PickObject(ObjectType.Element, _filtersFactory.GetEmptySelectionFilter());
                }
                catch
                {
                    // A cancellation that these handlers did not send leaves EscSender at None, so
                    // picking simply restarts. Only an Esc from SendEscForEditType or
                    // SendEscForClosing, which set EscSender first, breaks out of the loop.
                    if (_currentState.EscSender.Equals(EscSender.None))
                    {
                        continue;
                    }
                    break;
                }
            }
        }

        private bool IsMainWindowActive()
        {
            return _currentState.IsMainWindowActive;
        }

        private void DisableMainWondow()
        {
            _mainViewModelManager.SetViewEnabled(false);
        }

        /// <summary>
        /// The active document is read on each Start, so the session works on whichever document is
        /// active at that moment.
        /// </summary>
        private void Initialise(UIApplication uiApplication)
        {
            _uiDoc = uiApplication.ActiveUIDocument;
            _doc = uiApplication.ActiveUIDocument.Document;
        }
    }
}
