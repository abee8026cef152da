/*
 * Runs a Revit command that matches chosen elements to a reference surface. Start stores the
 * application and document handles, then asks the ini selector for the starting element ids and
 * stops with a license Cancel if there are none. Otherwise it initializes every collaborator,
 * shows the window and runs the interactive provider inside a transaction group that is always
 * rolled back. Only when the shared current state ends as PostAction.Run are the provider's points
 * inserted, bracketed by license Run and Finish. Finalise runs on every exit path and clears
 * dialog suppression, temporary points and the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.HighlightElementFactoryNS;
using UltimateTopographyEditTool.Entities.AddLinesNS.SelectionManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DialogBoxesSupressorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ElevationTypeElementsManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ProjectToleranceNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryGraphicImagesManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TemporaryPointIdsStorageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UnitsConverter;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceIniSelectorNS;
using UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceSurfacePointsInserterNS;
using UltimateTopographyEditTool.Entities.MatchReferenceIndividualNS.MatchReferenceWindowNS;
using UltimateTopographyEditTool.Entities.MatchReferenceSurfaceNS;
using UltimateTopographyEditTool.Entities.MatchReferenceSurfaceNS.ReferenceSurfaceManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using System.Reflection;
using LicenseManager;
using EnvironmentTextBox;


namespace UltimateTopographyEditTool.Services.MatchReferenceSurfaceFacadeNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    /// <summary>
    /// Holds no command state of its own beyond the three Revit handles; everything else is shared
    /// through the injected collaborators, chiefly ICurrentState, which carries the outcome from
    /// the provider back to MainCommand.
    /// </summary>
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
        /// Set once per run by Init before any other step, so every later method depends on Init
        /// having been called first.
        /// </summary>
        private UIApplication _uiApp;
        private UIDocument _uiDoc;
        private Document _doc;

        public MatchReferenceSurfaceFacade(IMatchReferenceIniSelector matchReferenceIniSelector,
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
        /// Entry point; any exception from Init or MainCommand is turned into a closed window, a
        /// license Cancel and a localized error dialog instead of propagating to Revit.
        /// </summary>
        public void Start(UIApplication uiApplication)
        {
            string message = "";
            try
            {
                Init(uiApplication);
                MainCommand();
            }
            catch (Exception)
            {
                // The window is resolved from the container here rather than taken from the
                // injected field.
                IoCContainer.ResolveMain<IMatchReferenceWindow>().Close();
                LicenseManager.EnvLicenseManagerProvider.
                GetInstance().Cancel(_uiApp, Assembly.GetExecutingAssembly().Location);

                // Only the localized generic error text is shown; the exception itself is
                // discarded, so the dialog carries no detail about the failure.
                message = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.Error);
                TaskDialog.Show("Error", message);

            }
            finally
            {
                // Runs after success, cancel, empty selection and exceptions alike, so cleanup
                // must tolerate collaborators that were never initialized when GetIniIds returned
                // nothing.
                Finalise();
            }
        }

        private void Finalise()
        {
            // Cleanup order: stop suppressing Revit dialogs, then remove temporary points from the
            // document, then end the view model.
            _dialogBoxesSupressor.DisActivate();
            _topoPointsCollector.RemoveAllTemporaryPoints();
            _viewModelManager.Finish();
        }
        private void MainCommand()
        {
            // An empty selection ends the command before any entity is initialized or any window
            // is shown, reported to the license manager as Cancel.
            IList<ElementId> iniIds = GetIniIds();
            if (iniIds.Any() == false)
            {
                LicenseManager.EnvLicenseManagerProvider.
                GetInstance().Cancel(_uiApp, Assembly.GetExecutingAssembly().Location);
                return;
            }

            // Must precede ShowWindow and StartSelectionProvider because both rely on the
            // initialized state, tolerances and managers.
            InitEntities();

            ShowWindow();
            StartSelectionProvider(iniIds);
            // The result is read after the transaction group is rolled back, so it depends only on
            // what the provider wrote into the current state.
            if (IsSucceed())
            {
                LicenseManager.EnvLicenseManagerProvider.
                GetInstance().Run(_uiApp, Assembly.GetExecutingAssembly().Location);
                // Insertion happens outside the rolled-back group, so its changes are the ones
                // that remain in the model; Finish is reported only if it returns without
                // throwing.
                RecreateElements(iniIds);
                LicenseManager.EnvLicenseManagerProvider.
                GetInstance().Finish(_uiApp, Assembly.GetExecutingAssembly().Location);
                return;
            }
            LicenseManager.EnvLicenseManagerProvider.
                GetInstance().Cancel(_uiApp, Assembly.GetExecutingAssembly().Location);
            return;
            
        }

        private void RecreateElements(IList<ElementId> iniIds)
        {
            // Takes the points collected by the provider during selection and reduces them to
            // plain XYZ coordinates for the inserter, together with the insertion type chosen in
            // the view model.
            IList<ITopoPoint> topoPoints = _matchReferenceSurfaceProvider.GetPoints(false);
            List<XYZ> xyzList = topoPoints.Select(s => s.XYZPoint).ToList();
            MatchReferenceSurfaceType type = _viewModelManager.GetMatchReferenceSurfaceInsertionType();

            // The using disposes the injected inserter instance itself when Insert returns or
            // throws.
            using (IMatchReferenceSurfacePointsInserter inserter = _matchReferenceSurfacePointsInserter)
            {
                _matchReferenceSurfacePointsInserter.Insert(_uiApp, iniIds, xyzList, type);
            }
        }

        private bool IsSucceed()
        {
            // PostAction starts as Cancel in StartSelectionProvider, so this is true only if the
            // provider explicitly set Run.
            return _currentState.PostAction.Equals(PostAction.Run);
        }

        private void InitEntities()
        {
            _temporaryPointsStorage.Init();
            // Minimum line length follows Revit's short-curve tolerance; the two distance
            // tolerances below are both 0.1 passed through the converter into internal units.
            _projectTolerance.MinLineLength = _uiApp.Application.ShortCurveTolerance;
            _projectTolerance.MinDistanceBetweenPoints = UnitsConversionProvider.GetInternalMeters(0.1);
            _projectTolerance.OutlineTolerance = UnitsConversionProvider.GetInternalMeters(0.1);
            _currentState.StartMode = StartMode.Toposolid;
            // Captured before the document and managers are initialized so later tools can work
            // against every open view of the active document.
            _currentState.ActiveViews = CollectActiveViews(_uiApp);

            _currentState.Document = _doc;

            _elevationTypeElementsManager.Init(_uiDoc.Document);
            _viewModelManager.Init(_uiApp);
            _temporaryGraphicImagesManager.Init();
            _referenceSurfaceManager.Init(_uiDoc.Document);
            _dialogBoxesSupressor.Init(_uiApp);
            // Unit settings come from the active document so conversions match its display units.
            _unitsConverter.SetUnits(_uiApp.ActiveUIDocument.Document.GetUnits());
            _propertiesManager.Init(_uiApp);
            _selectionManager.Init();
            _highlightElementFactory.Init(_uiDoc.Document);
            _referenceToposolidCreator.Init(_uiApp);
            _currentState.FinishCreationType = FinishCreationType.Default;
            _directShapeCreator.Init(_uiDoc.Document);
            // Direct shapes created for topo points are placed in the Generic Models category.
            _directShapeCreator.SetTopoPointCategoryId(new ElementId(BuiltInCategory.OST_GenericModel));
            _topoPointsCollector.Init(_uiApp);
        }

        private IList<View> CollectActiveViews(UIApplication uiApplication)
        {
            // Maps each open UI view id to its element and keeps only View instances, so a null
            // lookup or a non-view element is dropped by the type test.
            IList<UIView> uIViews = uiApplication.ActiveUIDocument.GetOpenUIViews();
            return uIViews.Select(s => s.ViewId)
                          .Select(uiApplication.ActiveUIDocument.Document.GetElement)
                          .Where(x => x is View).Cast<View>().ToList();
        }

        private void StartSelectionProvider(IList<ElementId> elementIds)
        {
            // Defaulting to Cancel means any path that leaves the provider without setting Run,
            // including closing the window, counts as a cancel.
            _currentState.PostAction = PostAction.Cancel;

            // Every change made inside this group, the highlighting transaction and whatever the
            // provider commits, is rolled back at the end, returning the model to its prior state.
            using (TransactionGroup transGroup = new TransactionGroup(_uiDoc.Document))
            {
                transGroup.Start("Main");

                InitEntitiesWithTrans(elementIds);
                // The view is saved before the provider runs and restored only after the rollback,
                // so navigation done during selection is undone last.
                _viewNavigator.Save(_uiDoc);
                _matchReferenceSurfaceProvider.Start(_uiApp, elementIds);

                transGroup.RollBack();
                _viewNavigator.Restore();
            }
        }

        private void InitEntitiesWithTrans(IList<ElementId> elementIds)
        {
            // Highlighting and interface setup modify the document, so they need their own
            // committed transaction; that commit is still undone by the enclosing group's
            // rollback.
            using (Transaction trans = new Transaction(_uiDoc.Document))
            {
                trans.Start("Tool");
                _interfaceManager.Init(_uiApp, null);
                HighlightIniIds(elementIds);
                trans.Commit();
            }
        }

        private void HighlightIniIds(IList<ElementId> elementIds)
        {
            // Temporarily switches the highlight color to pure green, (0, 255, 0), highlights the
            // starting elements, then restores the color that was active before.
            Color offColor;


            // Each id is resolved to its element and wrapped in a Reference for the selection
            // manager.
            List<Reference> references = elementIds
                .Select(_doc.GetElement)
                       .Select(s => new Reference(s)).ToList();
            offColor = _interfaceManager.GetHighlightColor();
            _interfaceManager.SetHighlightColor(new Color(0, byte.MaxValue, 0));
            _selectionManager.ProcessHighlightingReferences(references, HighlightAction.Highlight);
            _interfaceManager.SetHighlightColor(offColor);
        }

        private void ShowWindow()
        {
            // Shown before the selection provider starts, so the window is already open during
            // interactive selection.
            _matchReferenceWindow.Show(_uiApp);
        }

        private IList<ElementId> GetIniIds()
        {
            // The ids returned here are both the elements highlighted during selection and the
            // targets passed to the inserter afterwards.
            return _matchReferenceIniSelector.Get(_uiDoc);
        }

        private void Init(UIApplication uiApplication)
        {
            _uiApp = uiApplication;
            _uiDoc = uiApplication.ActiveUIDocument;
            _doc = uiApplication.ActiveUIDocument.Document;
            // The value is discarded; reading the static property only ensures EnvTextBox's static
            // initialization runs before the window uses it.
            _ = EnvTextBox.UnitTypeProperty;
        }
    }
}
