/*
 * Runs one interactive match-reference-surface edit in Revit. Start caches the application and
 * document in Init and then runs MainCommand. MainCommand gets the initial element ids and stops
 * early if there are none; otherwise it initialises the services, shows the window and runs the
 * selection session. The session runs inside a transaction group that is rolled back, so its
 * temporary edits are discarded. Only if that session leaves PostAction at Success are the
 * collected points inserted into the initial elements, between the license manager's Run and
 * Finish calls; every path ends in Finalise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using EnvironmentTextBox;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.HighlightElementFactoryNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.SelectionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DialogBoxesSupressorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ElevationTypeElementsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ProjectToleranceNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryGraphicImagesManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ToposolidMissedPointsAdderNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UnitsConverter;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceSurfacePointsInserterNS;
using UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceWindowNS;
using UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceIniSelectorNS;
using UltimateTopographyEditTool.Entities.MatchReferenceSurfaceNS;
using UltimateTopographyEditTool.Entities.MatchReferenceSurfaceNS.ReferenceSurfaceManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Services.MatchReferenceSurfaceFacadeNS
{
    internal class MatchReferenceSurfaceFacade : IMatchReferenceSurfaceFacade
    {
        private readonly IMatchReferenceIniSelector _matchReferenceIniSelector;
        private readonly IMatchReferenceWindow _matchReferenceWindow;
        private readonly IMatchReferenceSurfaceProvider _matchReferenceSurfaceProvider;
        private readonly IUnitsConverter _unitsConverter;
        private readonly IViewModelManager _viewModelManager;
        private readonly IElevationTypeElementsManager _elevationTypeElementsManager;
        private readonly ICurrentState _currentState;
        private readonly IReferenceSurfaceManager _referenceSurfaceManager;
        private readonly IInterfaceManager _interfaceManager;
        private readonly IDirectShapeCreator _directShapeCreator;
        private readonly IViewNavigator _viewNavigator;
        private readonly ISelectionManager _selectionManager;
        private readonly IHighlightElementFactory _highlightElementFactory;
        private readonly IMatchReferenceSurfacePointsInserter _matchReferenceSurfacePointsInserter;
        private readonly IProjectTolerance _projectTolerance;
        private readonly IReferenceToposolidCreator _referenceToposolidCreator;
        private readonly ITopoPointsCollector _topoPointsCollector;
        private readonly IDialogBoxesSupressor _dialogBoxesSupressor;
        private readonly IPropertiesManager _propertiesManager;
        private readonly ITemporaryGraphicImagesManager _temporaryGraphicImagesManager;
        private readonly ITemporaryPointsStorage _temporaryPointsStorage;
        /// <summary>
        /// These three fields are set only by Init and stay null until it has run, so every other
        /// private method depends on Start calling Init first.
        /// </summary>
        private UIApplication _uiApp;
        private UIDocument _uiDoc;
        private Document _doc;

        public MatchReferenceSurfaceFacade(
            IMatchReferenceIniSelector matchReferenceIniSelector,
            IMatchReferenceWindow matchReferenceWindow,
            IMatchReferenceSurfaceProvider matchReferenceSurfaceProvider,
            IUnitsConverter unitsConverter,
            IViewModelManager viewModelManager,
            IElevationTypeElementsManager elevationTypeElementsManager,
            ICurrentState currentState,
            IReferenceSurfaceManager referenceSurfaceManager,
            IInterfaceManager interfaceManager,
            IDirectShapeCreator directShapeCreator,
            IViewNavigator viewNavigator,
            ISelectionManager selectionManager,
            IHighlightElementFactory highlightElementFactory,
            IMatchReferenceSurfacePointsInserter matchReferenceSurfacePointsInserter,
            IProjectTolerance projectTolerance,
            IReferenceToposolidCreator referenceToposolidCreator,
            ITopoPointsCollector topoPointsCollector,
            IDialogBoxesSupressor dialogBoxesSupressor,
            IPropertiesManager propertiesManager,
            ITemporaryGraphicImagesManager temporaryGraphicImagesManager,
            ITemporaryPointsStorage temporaryPointsStorage)
        {
            _matchReferenceIniSelector = matchReferenceIniSelector;
            _matchReferenceWindow = matchReferenceWindow;
            _matchReferenceSurfaceProvider = matchReferenceSurfaceProvider;
            _unitsConverter = unitsConverter;
            _viewModelManager = viewModelManager;
            _elevationTypeElementsManager = elevationTypeElementsManager;
            _currentState = currentState;
            _referenceSurfaceManager = referenceSurfaceManager;
            _interfaceManager = interfaceManager;
            _directShapeCreator = directShapeCreator;
            _viewNavigator = viewNavigator;
            _selectionManager = selectionManager;
            _highlightElementFactory = highlightElementFactory;
            _matchReferenceSurfacePointsInserter = matchReferenceSurfacePointsInserter;
            _projectTolerance = projectTolerance;
            _referenceToposolidCreator = referenceToposolidCreator;
            _topoPointsCollector = topoPointsCollector;
            _dialogBoxesSupressor = dialogBoxesSupressor;
            _propertiesManager = propertiesManager;
            _temporaryGraphicImagesManager = temporaryGraphicImagesManager;
            _temporaryPointsStorage = temporaryPointsStorage;
        }

        /// <summary>
        /// Any exception from Init or MainCommand is caught here. The window is closed through the
        /// main IoC container rather than the injected field, a localized error is shown and the
        /// license run is cancelled. The finally block runs Finalise on success, on the early
        /// return for an empty selection and after an exception.
        /// </summary>
        public void Start(UIApplication uiApplication)
        {
            try
            {
                Init(uiApplication);
                MainCommand();
            }
            catch (Exception)
            {
                IoCContainer.ResolveMain<IMatchReferenceWindow>()
                    .Close();

                var message = IoCContainer.ResolveMain<IMultiLangManager>()
                    .GetValue(MultiLangKey.UnexpectedError);

                TaskDialog.Show("Error", message);

                LicenseManager.EnvLicenseManagerProvider.GetInstance()
                    .Cancel(_uiApp, Assembly.GetExecutingAssembly().Location);
            }
            finally
            {
                Finalise();
            }
        }

        /// <summary>
        /// Finalise turns dialog suppression off, finishes the view model and removes the temporary
        /// points. It runs on every path, so it must tolerate services that were never initialised,
        /// for example after an early return.
        /// </summary>
        private void Finalise()
        {
            _dialogBoxesSupressor
                .DisActivate();
            _viewModelManager
                .Finish();
            _topoPointsCollector
                .RemoveAllTemporaryPoints();
        }

        /// <summary>
        /// The license manager gets exactly one closing call per path. That is Cancel for an empty
        /// selection, Cancel for a session that did not succeed, or Run followed by Finish around
        /// the insertion. If RecreateElements throws, Finish is skipped and the catch in Start
        /// issues Cancel instead.
        /// </summary>
        private void MainCommand()
        {
            var iniIds = GetIniIds();

            // With no initial ids, nothing is initialised and no window is shown before returning.
            if (!iniIds.Any())
            {
                LicenseManager.EnvLicenseManagerProvider.GetInstance()
                    .Cancel(_uiApp, Assembly.GetExecutingAssembly().Location);

                return;
            }

            // The order matters: services are initialised before the window opens, and the window
            // is open before the selection session starts.
            InitEntities();
            ShowWindow();
            StartSelectionProvider(iniIds);

            // This check reads the PostAction state left by StartSelectionProvider after the
            // transaction group has been rolled back.
            if (IsSucceed())
            {
                LicenseManager.EnvLicenseManagerProvider.GetInstance()
                    .Run(_uiApp, Assembly.GetExecutingAssembly().Location);

                RecreateElements(iniIds);

                LicenseManager.EnvLicenseManagerProvider.GetInstance()
                    .Finish(_uiApp, Assembly.GetExecutingAssembly().Location);
            }
            else
            {
                LicenseManager.EnvLicenseManagerProvider.GetInstance()
                    .Cancel(_uiApp, Assembly.GetExecutingAssembly().Location);
            }
        }

        /// <summary>
        /// The provider's points are reduced to bare XYZ coordinates. The insertion type comes from
        /// the view model, so it reflects whatever the user chose in the window.
        /// </summary>
        private void RecreateElements(IList<ElementId> iniIds)
        {
            var surfacePoints = _matchReferenceSurfaceProvider
                .GetPoints(true)
                .Select(s => s.XYZPoint)
                .ToList();

            var surfaceType = _viewModelManager.GetMatchReferenceSurfaceInsertionType();

            // The using block disposes the injected inserter right after Insert, even if Insert
            // throws.
            using (_matchReferenceSurfacePointsInserter)
            {
                _matchReferenceSurfacePointsInserter.Insert(_uiApp, iniIds, surfacePoints, surfaceType);
            }
        }

        /// <summary>
        /// StartSelectionProvider resets PostAction to Cancel, so this returns true only if
        /// something set it to Success afterwards.
        /// </summary>
        private bool IsSucceed()
        {
            return _currentState.PostAction.Equals(PostAction.Success);
        }

        /// <summary>
        /// This configures shared state for the edit session. It sets the start mode and the finish
        /// type, takes units from the active document, and sets fixed outline and point-spacing
        /// tolerances. The minimum line length is taken from Revit's ShortCurveTolerance, so lines
        /// shorter than that limit are not valid.
        /// </summary>
        private void InitEntities()
        {
            _temporaryPointsStorage.Init();
            _temporaryGraphicImagesManager.Init();
            _currentState.StartMode = StartMode.Edit;
            _unitsConverter.SetUnits(_uiApp.ActiveUIDocument.Document.GetUnits());
            _elevationTypeElementsManager.Init(_uiDoc.Document);
            _viewModelManager.Init(_uiApp);
            _referenceSurfaceManager.Init(_uiDoc.Document);
            _directShapeCreator.Init(_uiDoc.Document);
            // Direct shapes made for topo points are given the topography contours category.
            _directShapeCreator.SetTopoPointCategoryId(new ElementId(BuiltInCategory.OST_TopographyContours));
            _highlightElementFactory.Init(_uiDoc.Document);
            _selectionManager.Init();
            _currentState.Document = _doc;
            // The open views are captured once here, so a view opened later in the session is not
            // in this list.
            _currentState.ActiveViews = CollectActiveViews(_uiApp);
            _projectTolerance.OutlineTolerance = 0.01;
            _projectTolerance.MinLineLength = _uiApp.Application.ShortCurveTolerance;
            _projectTolerance.MinDistanceBetweenPoints = 0.1;
            _referenceToposolidCreator.Init(_uiApp);
            _topoPointsCollector.Init(_uiApp);
            _dialogBoxesSupressor.Init(_uiApp);
            _currentState.FinishCreationType = FinishCreationType.ModelGroupWithoutSorting;
            _propertiesManager.Init(_uiApp);
        }

        /// <summary>
        /// Each open UI view is mapped to its document element. Anything that is not a View,
        /// including a null lookup, is dropped by the type test. For example, three open views give
        /// three View entries.
        /// </summary>
        private IList<View> CollectActiveViews(UIApplication uiApplication)
        {
            var views = uiApplication.ActiveUIDocument.GetOpenUIViews();

            return views
                .Select(s => s.ViewId)
                .Select(uiApplication.ActiveUIDocument.Document.GetElement)
                .Where(x => x is View)
                .Cast<View>()
                .ToList();
        }

        /// <summary>
        /// PostAction is set to Cancel before anything else, so closing the session without an
        /// explicit success counts as a cancel.
        /// </summary>
        private void StartSelectionProvider(IList<ElementId> elementIds)
        {
            _currentState.PostAction = PostAction.Cancel;

            // Everything committed inside this group, including the highlighting transaction and
            // any changes made while the provider runs, is discarded by the rollback below.
            using var transactionGroup = new TransactionGroup(_uiDoc.Document);
            transactionGroup.Start("EditEntitiesInit");

            InitEntitiesWithTrans(elementIds);
            _matchReferenceSurfaceProvider.Start(_uiApp, elementIds);
            // The current view state is saved before the rollback and restored after it, so the
            // user's view survives the undo of the group's changes.
            _viewNavigator.Save(_uiDoc);

            transactionGroup
                .RollBack();

            _viewNavigator.Restore();
        }

        /// <summary>
        /// Revit requires an open transaction for these changes, and it is committed so the
        /// enclosing group can roll it back as a unit.
        /// </summary>
        private void InitEntitiesWithTrans(IList<ElementId> elementIds)
        {
            using var transaction = new Transaction(_uiDoc.Document);
            transaction.Start(nameof(InitEntitiesWithTrans));

            _interfaceManager.Init(_uiApp, null);

            HighlightIniIds(elementIds);

            transaction
                .Commit();
        }

        /// <summary>
        /// The initial elements are wrapped as references and highlighted in pure green. The
        /// previous highlight colour is read first and written back afterwards, so later
        /// highlighting uses the user's original colour.
        /// </summary>
        private void HighlightIniIds(IList<ElementId> elementIds)
        {
            var refs = elementIds.Select(_doc.GetElement)
                .Select(s => new Reference(s))
                .ToList();

            var oldHighlightColor = _interfaceManager.GetHighlightColor();

            _interfaceManager.SetHighlightColor(new Color(0, 255, 0));
            _selectionManager
                .ProcessHighlightingReferences(refs, HighlightAction.Select);

            _interfaceManager.SetHighlightColor(oldHighlightColor);
        }

        private void ShowWindow()
        {
            _matchReferenceWindow.Show(_uiApp);
        }

        /// <summary>
        /// The selector is given the active UI document and decides which elements the edit starts
        /// from.
        /// </summary>
        private IList<ElementId> GetIniIds()
        {
            return _matchReferenceIniSelector
                .Get(_uiDoc);
        }

        /// <summary>
        /// This must run before any other private method, since they all read the cached
        /// application and document.
        /// </summary>
        private void Init(UIApplication uiApplication)
        {
            _uiApp = uiApplication;
            _uiDoc = uiApplication.ActiveUIDocument;
            _doc = uiApplication.ActiveUIDocument.Document;
            // Reading this static member forces the EnvTextBox type to load, and its static
            // initialisation to run, before the window is shown; the value itself is discarded.
            _ = EnvTextBox.UnitTypeProperty;
        }
    }
}
