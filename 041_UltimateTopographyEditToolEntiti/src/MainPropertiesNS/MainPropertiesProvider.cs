/*
 * Runs one editing session of a toposolid properties view inside Revit. Start disables the main
 * tool window, shows the view filled with properties, and then blocks in a pick loop. The loop
 * ends when the view's close or Edit Type handlers post an Esc, or when the main window is no
 * longer active. Afterwards the edited properties are either saved in a transaction or, if a
 * handler switched to main mode, kept in memory for the next show. ICurrentState is the shared
 * channel: the handlers write EscSender and MainMode, and the loop and the later steps read them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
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
        /// Filled by ApplyProperties when a session ends in main mode. It is reused to refill the
        /// view after a restart and is the source of GetLastSelectedTypeId.
        /// </summary>
        private ToposolidPropertiesBase _lastViewBaseProperties;

        /// <summary>
        /// Set by Start when a session ends in main mode. GetProperties reads it and clears it.
        /// </summary>
        private bool _isRetstart;

        public MainPropertiesProvider(
            ICurrentState currentState,
            IPressKey pressKey,
            IPropertiesManager propertiesManager,
            IToposolidPropertiesView toposolidPropertiesView,
            IMainViewModelManager mainViewModelManager,
            ISketchPreviewCreator sketchPreviewCreator,
            ITopoPointsCollector topoPointsCollector,
            IIsPointInsideDefiner isPointInsideDefiner,
            IFiltersFactory filtersFactory
            )
        {
            _currentState = currentState;
            _pressKey = pressKey;
            _propertiesManager = propertiesManager;
            _toposolidPropertiesView = toposolidPropertiesView;
            _mainViewModelManager = mainViewModelManager;
            _sketchPreviewCreator = sketchPreviewCreator;
            _topoPointsCollector = topoPointsCollector;
            _isPointInsideDefiner = isPointInsideDefiner;
            _filtersFactory = filtersFactory;
        }

        public void Init()
        {
#pragma warning disable S1121
            _isRetstart = false;
#pragma warning restore S1121
        }

        /// <summary>
        /// The order matters: ApplyProperties runs only after the blocking pick loop returns, so it
        /// sees the MainMode written by the view's handlers.
        /// </summary>
        public void Start(UIApplication uiApplication)
        {
            Initialise(uiApplication);
            DisableMainWondow();
            ShowPropertiesWindow();
            StartFakePicking();
            EnableWindow();
            ApplyProperties();
            _isRetstart = _currentState.MainMode.Equals(MainMode.main);
        }

        public ElementId GetLastSelectedTypeId()
        {
            // Returns InvalidElementId until a session has ended in main mode.
            return _lastViewBaseProperties?.TypeId ?? ElementId.InvalidElementId;
        }


        private void ApplyProperties()
        {
            var properties = _toposolidPropertiesView.Get();
            // Main mode means the close or Edit Type handler ran. In that case the view's values
            // are only remembered, IsSucceed is not checked, and nothing is written to the
            // document.
            if(_currentState.MainMode.Equals(MainMode.main))
            {
                _lastViewBaseProperties = properties.ToToposolidProperiesBase();
                return;
            }

            if (!properties.IsSucceed)
                return;
            var propertiesBase = properties.ToToposolidProperiesBase();
            // Saving the properties and changing the preview level happen in one transaction, so
            // they commit together.
            using (var transaction = new Transaction(_doc))
            {
                transaction.Start("Apply Properties");
                _propertiesManager.SaveProperties(propertiesBase);
                _sketchPreviewCreator.SetLevel(propertiesBase.LevelId);
                transaction.Commit();
            }
        }

        private void ShowPropertiesWindow()
        {
            ToposolidPropertiesBase properties;

            // Removing each handler before adding it keeps one subscription per handler across
            // repeated Start calls. Without this, each run would add another handler and send Esc
            // more than once.
            _toposolidPropertiesView.ViewClosing -= SendEscForClosing;
            _toposolidPropertiesView.EditTypePushed -= SendEscForEditType;
            _toposolidPropertiesView.ViewClosing += SendEscForClosing;
            _toposolidPropertiesView.EditTypePushed += SendEscForEditType;
            properties = GetProperties();
            _toposolidPropertiesView.Show(properties.ToViewProperties());
        }

        private ToposolidPropertiesBase GetProperties()
        {
            if (_isRetstart)
            {
                // Clearing the flag means only the first show after a restart reuses the stored
                // properties.
                _isRetstart = false;
                return _lastViewBaseProperties;
            }

            var properties = _propertiesManager
                .GetCurrentProperties()
                .Copy();
            var topoPoints = _topoPointsCollector.GetAllPoints()
                .Select(s => s.XYZPoint)
                .ToList();
            var sketchCurves = _sketchPreviewCreator.GetCurves();
            // When a sketch exists, the minimum elevation and offset are computed from the points
            // the definer returns for that sketch.
            var pointsInsideSketch = GetPointsInsideSketch(topoPoints, sketchCurves);

            properties.RecalculateMinElevationAndOffset(pointsInsideSketch);
            return properties;
        }

        private IList<XYZ> GetPointsInsideSketch(List<XYZ> points, IList<Curve> sketchCurves)
        {
            // With no sketch curves, every topo point is used unchanged.
            if (!sketchCurves.Any())
                return points;

            return _isPointInsideDefiner.GetPointsInsideOrOnBorderWithPointChangeElevation(points, sketchCurves);
        }

        private void SendEscForClosing()
        {
            // Unlike SendEscForEditType, closing also resets PostAction to none.
            _currentState.EscSender = EscSender.pressedParent;
            _currentState.MainMode = MainMode.main;
            _currentState.PostAction = PostAction.none;
            // The Esc interrupts the pending PickObject in StartFakePicking. Its catch then sees
            // EscSender set and leaves the loop.
            _pressKey.Esc();
        }

        private void SendEscForEditType()
        {
            _currentState.EscSender = EscSender.pressedParent;
            _currentState.MainMode = MainMode.main;
            _pressKey.Esc();
        }

        private void EnableWindow()
        {
            // In main mode the main window is left disabled.
            if (_currentState.MainMode.Equals(MainMode.main))
                return;
            _mainViewModelManager.SetViewEnabled(true);
        }

        private void StartFakePicking()
        {
#pragma warning disable S108
            // Resetting EscSender means only an Esc raised through the handlers ends the loop. Any
            // other exception leaves EscSender at none, and picking restarts.
            _currentState.EscSender = EscSender.none;
            while (IsMainWindowActive())
            {
                try
                {
                    // The pick result is discarded. The call only keeps Revit waiting for input
                    // while the view is in use.
                    _uiDoc.Selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, _filtersFactory.GetEmptySelectionFilter());
                }
                catch
                {
                    // Every exception is caught here, so a cancelled pick never escapes Start.
                    if (!_currentState.EscSender.Equals(EscSender.none))
                        break;
                }
            }
#pragma warning restore S108
        }

        private bool IsMainWindowActive()
        {
            return _currentState.IsMainWindowActive;
        }

        private void DisableMainWondow()
        {
            _mainViewModelManager.SetViewEnabled(false);
        }


        private void Initialise(UIApplication uiApplication)
        {
            _uiDoc = uiApplication.ActiveUIDocument;
            // _doc is the document the transaction in ApplyProperties works on.
            _doc = uiApplication.ActiveUIDocument.Document;
        }
    }
}
