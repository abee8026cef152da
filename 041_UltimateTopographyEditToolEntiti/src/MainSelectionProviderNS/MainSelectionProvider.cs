/*
 * Runs one editing session of a topography element in Revit. Start records the document and the
 * element, then opens a TransactionGroup and runs StartMain. StartMain repeatedly dispatches on
 * the shared ICurrentState.MainMode to a tool provider until one step reports that the loop has
 * ended. If the session ends in ResetSketch or MainProperties mode, the group is committed and an
 * edit-sketch or edit-type action is launched instead of finishing. Otherwise ProceedFinish checks
 * the reference geometry and then rolls the group back, or it asks for another pass. Finalisation
 * runs only when the whole group reports success. A StartMode of Restart makes the initialisation
 * helpers keep their earlier setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.AddLinesNS;
using UltimateTopographyEditTool.Entities.ChangeTopoElementTypeNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreasesExtractorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSketchCurvesDefinesNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InPlaceCutManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.NotValidSketchCurvesMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.SlabShapeEditorFailedMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ProjectToleranceNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ReferenceToposolidCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementCreationFinaliserNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisualisationManagerNS;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.EditSketchNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS;
using UltimateTopographyEditTool.Entities.InsertMidPointsNS.InsertMidPointsSelectionProviderNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.EditTypePostMasterNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.PropertiesManagerNS;
using UltimateTopographyEditTool.Entities.MatchReferenceSurfaceNS;
using UltimateTopographyEditTool.Entities.PointsAdderNS;
using UltimateTopographyEditTool.Entities.SimplifyNS;
using UltimateTopographyEditTool.Entities.SlopePathNS;
using UltimateTopographyEditTool.Entities.SplitLineNS;
using UltimateTopographyEditTool.Entities.StartModeNS.GetConnectedPointsNS.GetConnectedPointsPointsManagerNS;
using UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS;
using UltimateTopographyEditTool.Entities.SurfaceFromEdgeNS.SurfaceFromEdgeSelectionProviderNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewSetterNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Tools;
using LicenseManager;
using System.Reflection;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCreatorNS;
using TextBox = System.Windows.Controls.TextBox;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.CommonToolsNS.VisBoundingBoxCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.FacesInfoNS;

namespace UltimateTopographyEditTool.Entities.MainSelectionProviderNS
{
	internal partial class MainSelectionProvider : IMainSelectionProvider
	{
		private readonly IInterfaceManager _interfaceManager;
		private readonly IDirectShapeCreator _directShapeCreator;
		/// <summary>
		/// The document, UI handles and initial element id are set in InitiateVariables rather than
		/// the constructor. They keep their first values when Start is called again in restart
		/// mode, because InitiateVariables returns early then.
		/// </summary>
		private Document _doc;
		private UIDocument _uidoc;
		private readonly ITopoManager _topoManager;
		private readonly ITopoElementMainFactory _topoMainElementFactory;
		private readonly IProjectTolerance _projectTolerance;
		private readonly IUndoRedoManager _undoRedoManager;
		private readonly ISketchPreviewCreator _sketchPreviewCreator;
		private readonly IToposolidFailurePreProcessor _toposolidFailurePreProcessor;
		private readonly IEditSketchEvent _editSketchEvent;
		private readonly IMainViewModelManager _mainViewModelManager;
		private readonly IPropertiesManager _propertiesManager;
		private readonly IMatchReferenceSurfaceProvider _matchReferenceSurfaceProvider;
		private readonly IMainPropertiesProvider _mainPropertiesProvider;
		private readonly IEditTypePostMaster _editTypePostMaster;
		private readonly ITopoPointsCollector _topoPointsCollector;
		private readonly IReferenceToposolidCreator _referenceToposolidCreator;
		private readonly IInitialSketchCurvesDefines _initialSketchCurvesDefines;
		private readonly IChangeTopoElementTypeProvider _changeTopoElementTypeProvider;
		private readonly ITopoElementCreationFinaliser _topoElementCreationFinaliser;
		private UIApplication _uiapp;
		private ElementId _initialElementId;
		private readonly ISlabShapeEditorFailedMessage _shapeEditorFailedMessage;
		private readonly ISplitLineSelectionProvider _splitLineSelectionProvider;
		private readonly ICreaseManager _creaseManager;
		private readonly ICreasesExtractor _creasesExtractor;
		private readonly ISimplifyProvider _simplifyProvider;
		private readonly INotValidSketchCurvesMessage _notValidSketchCurvesMessage;
		private readonly IInPlaceCutManager _inPlaceCutManager;
		private readonly ICurveDrawerEditSketch _curveDrawerEditSketch;
		private readonly IVisualisationManager _visualisationManager;
		private readonly IViewSetter _viewSetter;
		private readonly ICurrentState _currentState;
		private readonly IPointsSelector _pointsSelector;
		private readonly IMessagePoster _messagePoster;
		private readonly IGetConnectedPointsPointsManager _getConnectedPointsPointsManager;
		private readonly IPointsAdder _pointsAdder;
		private readonly IFacesAdder _facesAdder;
		private readonly ISlopePathFromPointProvider _slopePathFromPointProvider;
		private readonly IInsertMidPointsSelectionProvider _insertMidPointsSelectionProvider;
		private readonly ISurfaceFromEdgeSelectionProvider _surfaceFromEdgeSelectionProvider;
		private IViewNavigator _viewNavigator;
		private readonly IRevitWindow _revitWindow;
		private readonly IAddLinesSelectionProvider _addLinesSelectionProvider;

		/// <summary>
		/// Only stores the injected collaborators. No Revit document is touched until Start
		/// supplies the UIApplication.
		/// </summary>
		public MainSelectionProvider(IInterfaceManager interfaceManager, IDirectShapeCreator directShapeCreator,
			IViewSetter viewSetter, ICurrentState currentState, IPointsSelector pointsSelector, IMessagePoster messagePoster,
			IGetConnectedPointsPointsManager getConnectedPointsPointsManager, IPointsAdder pointsAdder,
			IFacesAdder facesAdder, ISlopePathFromPointProvider slopePathFromPointProvider,
			IInsertMidPointsSelectionProvider insertMidPointsSelectionProvider,
			ISurfaceFromEdgeSelectionProvider surfaceFromEdgeSelectionProvider, IAddLinesSelectionProvider addLinesSelectionProvider,
			IViewNavigator viewNavigator, IRevitWindow revitWindow, ITopoManager topoManager,
			ITopoElementMainFactory topoMainElementFactory, IProjectTolerance projectTolerance,
			IUndoRedoManager undoRedoManager, ISketchPreviewCreator sketchPreviewCreator,
			IToposolidFailurePreProcessor toposolidFailurePreProcessor, IEditSketchEvent editSketchEvent,
			IMainViewModelManager mainViewModelManager, IPropertiesManager propertiesManager,
			IMatchReferenceSurfaceProvider matchReferenceSurfaceProvider, IMainPropertiesProvider mainPropertiesProvider,
			IEditTypePostMaster editTypePostMaster, ITopoPointsCollector topoPointsCollector,
			IReferenceToposolidCreator referenceToposolidCreator, IInitialSketchCurvesDefines initialSketchCurvesDefines,
			IChangeTopoElementTypeProvider changeTopoElementTypeProvider,
			ITopoElementCreationFinaliser topoElementCreationFinaliser, ISlabShapeEditorFailedMessage shapeEditorFailedMessage,
			ISplitLineSelectionProvider splitLineSelectionProvider, ICreaseManager creaseManager, ICreasesExtractor creasesExtractor,
			ISimplifyProvider simplifyProvider, INotValidSketchCurvesMessage notValidSketchCurvesMessage,
			IInPlaceCutManager inPlaceCutManager, ICurveDrawerEditSketch curveDrawerEditSketch,
			IVisualisationManager visualisationManager)
		{
			_interfaceManager = interfaceManager;
			_directShapeCreator = directShapeCreator;
			_viewSetter = viewSetter;
			_currentState = currentState;
			_pointsSelector = pointsSelector;
			_messagePoster = messagePoster;
			_getConnectedPointsPointsManager = getConnectedPointsPointsManager;
			_pointsAdder = pointsAdder;
			_facesAdder = facesAdder;
			_slopePathFromPointProvider = slopePathFromPointProvider;
			_insertMidPointsSelectionProvider = insertMidPointsSelectionProvider;
			_surfaceFromEdgeSelectionProvider = surfaceFromEdgeSelectionProvider;
			_addLinesSelectionProvider = addLinesSelectionProvider;
			_viewNavigator = viewNavigator;
			_revitWindow = revitWindow;
			_topoManager = topoManager;
			_topoMainElementFactory = topoMainElementFactory;
			_projectTolerance = projectTolerance;
			_undoRedoManager = undoRedoManager;
			_sketchPreviewCreator = sketchPreviewCreator;
			_toposolidFailurePreProcessor = toposolidFailurePreProcessor;
			_editSketchEvent = editSketchEvent;
			_mainViewModelManager = mainViewModelManager;
			_propertiesManager = propertiesManager;
			_matchReferenceSurfaceProvider = matchReferenceSurfaceProvider;
			_mainPropertiesProvider = mainPropertiesProvider;
			_editTypePostMaster = editTypePostMaster;
			_topoPointsCollector = topoPointsCollector;
			_referenceToposolidCreator = referenceToposolidCreator;
			_initialSketchCurvesDefines = initialSketchCurvesDefines;
			_changeTopoElementTypeProvider = changeTopoElementTypeProvider;
			_topoElementCreationFinaliser = topoElementCreationFinaliser;
			_shapeEditorFailedMessage = shapeEditorFailedMessage;
			_splitLineSelectionProvider = splitLineSelectionProvider;
			_creaseManager = creaseManager;
			_creasesExtractor = creasesExtractor;
			_simplifyProvider = simplifyProvider;
			_notValidSketchCurvesMessage = notValidSketchCurvesMessage;
			_inPlaceCutManager = inPlaceCutManager;
			_curveDrawerEditSketch = curveDrawerEditSketch;
			_visualisationManager = visualisationManager;
		}

		public void Start(UIApplication uiApplication, ElementId topoElementId)
		{
			// Must run before StartTransactionGroup, because the group is built on _doc, and _doc
			// is only assigned here on a first start.
			InitiateVariables(uiApplication, topoElementId);

			(bool isSucceed, ReferenceGeometry referenceGeometry) = StartTransactionGroup(_initialElementId);

			// Placed before the success check, so temporary points are cleared whether the session
			// finished, failed or ended in a restart mode.
			_topoPointsCollector.RemoveAllTemporaryPoints();

			if (!isSucceed)
				return;

			// The Run/Finish pair brackets FinalCreation and is reached only on the successful
			// path; a restart or failure returns before it.
			EnvLicenseManagerProvider.GetInstance().Run(_uiapp, Assembly.GetExecutingAssembly().Location);

			FinalCreation(referenceGeometry);

			EnvLicenseManagerProvider.GetInstance().Finish(_uiapp, Assembly.GetExecutingAssembly().Location);
		}

		/// <summary>
		/// Orders the sketch preview curves into groups and turns each group into one CurveLoop.
		/// The main window is closed before the event is raised with those loops.
		/// </summary>
		private void RaiseEditSketchEvent()
		{
			var curveLoops = GeomUtils.OrderCurves2(_sketchPreviewCreator.GetCurves()).Select(CurveLoop.Create).ToList();
			_revitWindow.Close();
			_editSketchEvent.Raise(curveLoops);
		}

		/// <summary>
		/// On a restart this returns at once, so the document, undo manager, sketch preview and
		/// point collector from the first start are kept.
		/// </summary>
		private void InitiateVariables(UIApplication uiApplication, ElementId topoElementId)
		{
			if (IsRestart())
				return;

			// Shared state receives the id first, so other components reading ICurrentState see
			// the element being edited.
			_currentState.InitialElementId = topoElementId;

			_doc = uiApplication.ActiveUIDocument.Document;
			_uidoc = uiApplication.ActiveUIDocument;
			// The sketch preview is bound to the document before the undo manager and point
			// collector are initialised.
			_sketchPreviewCreator.Init(_doc);
			
			InitialiseUndoRedoManager();

			_topoPointsCollector.Init(uiApplication);
			_uiapp = uiApplication;
			_initialElementId = topoElementId;
		}

		private bool IsRestart()
		{
			return _currentState.StartMode.Equals(StartMode.Restart);
		}

		/// <summary>
		/// The finaliser works on a list, so the single reference geometry is wrapped in a
		/// one-element list.
		/// </summary>
		private void FinalCreation(ReferenceGeometry referenceGeometry)
		{
			_topoElementCreationFinaliser.Finalise(_uiapp, new List<ReferenceGeometry>() { referenceGeometry });
		}

		/// <summary>
		/// Loops until StartMain ends in a state that either commits the group (restart modes) or
		/// rolls it back (ProceedFinish). A failed extrapolation check sends control round the loop
		/// again while the group is still open.
		/// </summary>
		private (bool result, ReferenceGeometry referenceGeometry) StartTransactionGroup(ElementId topoElementId)
		{
			using (var transactionGroup = new TransactionGroup(_doc))
			{
				// The message poster receives the group before it starts.
				_messagePoster.SetNotModalMessages(transactionGroup);

				// The group name comes from Data.GetMainTransactionName; EraseRedo in
				// ProceedFinish uses the same name.
				transactionGroup.Start(Data.GetMainTransactionName());

				bool isSucceed;
				while (true)
				{
					isSucceed = StartMain(topoElementId);

					// Checked before ProceedFinish, so the ResetSketch and MainProperties modes
					// never reach the rollback. Their changes are committed instead.
					if (IsEndedWithRestart())
						return ProceedRestart(transactionGroup);

					(bool result, bool isRestartNeeded, ReferenceGeometry referenceGeometry) = ProceedFinish(transactionGroup, isSucceed);

					// True only when the extrapolation check failed. ProceedFinish has then set
					// StartMode to Restart and RestartType to Continue, so the next StartMain runs
					// InitAfterRestart rather than InitStart.
					if (isRestartNeeded)
						continue;
					
					return (result, referenceGeometry);
				}
			}
		}

		/// <summary>
		/// Commits the group so its changes stay for the launched action. It returns (false, null),
		/// which makes Start skip the licence calls and finalisation.
		/// </summary>
		private (bool isSucceed, ReferenceGeometry referenceGeometry) ProceedRestart(TransactionGroup transactionGroup)
		{
			var mainMode = _currentState.MainMode;

			// Any other MainMode raises nothing, though the group is still committed. Only the two
			// modes tested by IsEndedWithRestart lead here.
			if (mainMode == MainMode.ResetSketch)
				RaiseEditSketchEvent();
			else if (mainMode == MainMode.MainProperties)
				RaiseEditModeEvent();

			transactionGroup.Commit();
			return (false, null);
		}

		private void RaiseEditModeEvent()
		{
			_editTypePostMaster.Launch();
		}

		/// <summary>
		/// Returns (result, isRestartNeeded, geometry). A failed extrapolation check leaves the
		/// group open and requests another pass. Otherwise the group is rolled back and the undo
		/// history is adjusted by outcome.
		/// </summary>
		private (bool result, bool isRestartNeeded, ReferenceGeometry referenceGeometry) ProceedFinish(
			TransactionGroup transGroup, bool isSucceed)
		{
			// The view position is saved before the rollback so it can be restored after
			// UndoToInitialMark on success.
			_viewNavigator.Save(_uidoc);

			var referenceGeometry = GetReferenceGeometry(isSucceed);

			// When the check fails, state is set as a continuing restart in Start mode. StartMain
			// then resumes the editing loop inside the same group without re-running
			// initialisation.
			if (!_topoElementCreationFinaliser.CheckReferenceGeometriesForExtrapolation(_uiapp,
				new List<ReferenceGeometry>() { referenceGeometry }))
			{
				_currentState.StartMode = StartMode.Restart;
				_currentState.PostAction = PostAction.Invalid;
				_currentState.MainMode = MainMode.Start;
				_currentState.RestartType = RestartType.Continue;

				return (isSucceed, true, referenceGeometry);
			}

			// Both remaining outcomes roll back the group. Its committed inner transactions are
			// discarded here.
			transGroup.RollBack();

			// Example trace: isSucceed true with a passing check gives rollback, undo to the
			// initial mark, view restore, and (true, false, geometry). isSucceed false gives
			// rollback, EraseRedo, and (false, false, invalid geometry).
			if (isSucceed)
			{
				_undoRedoManager.UndoToInitialMark();
				_viewNavigator.Restore();
				return (isSucceed, false, referenceGeometry);
			}

			// On failure no undo-to-mark or view restore happens. Only the redo entries under the
			// main transaction name are erased.
			_undoRedoManager.EraseRedo(_doc, Data.GetMainTransactionName());

			return (isSucceed, false, referenceGeometry);
		}

		private bool IsEndedWithRestart()
		{
			return _currentState.MainMode.Equals(MainMode.ResetSketch) ||
			       _currentState.MainMode.Equals(MainMode.MainProperties);
		}

		/// <summary>
		/// A failed session yields the invalid marker from ReferenceGeometry.GetInvalid instead of
		/// querying the topo manager.
		/// </summary>
		private ReferenceGeometry GetReferenceGeometry(bool isSucceed)
		{
			if (!isSucceed)
				return ReferenceGeometry.GetInvalid();

			return _topoManager.GetReferenceGeometry(_initialElementId);
		}

		/// <summary>
		/// On a first run, InitStart must succeed or a failure message is posted and false is
		/// returned without entering the loop. On a restart, InitAfterRestart runs instead. The
		/// loop then repeats single steps until one reports its end, and that step's finished flag
		/// becomes the result.
		/// </summary>
		private bool StartMain(ElementId topoElementId)
		{
			if (!IsRestart())
			{
				(bool doesInitialized, FailureReason failureReason) = InitStart(topoElementId);
				
				if (!doesInitialized)
				{
					PostInitialisationFailedMessage(failureReason);
					return false;
				}
			}
			else
				InitAfterRestart();

			bool finshed;
			// Each pass re-reads MainMode, so a tool that changes the mode decides which tool runs
			// in the next pass.
			while (true)
			{
				(bool isLoopEnded, bool finied) = StartSingleMainLoop();

				if (!isLoopEnded) 
					continue;

				finshed = finied;
				break;
			}

			return finshed;
		}

		private void PostInitialisationFailedMessage(FailureReason failureReason)
		{
			_shapeEditorFailedMessage.Post(failureReason);
		}

		/// <summary>
		/// The sketch is rebuilt first, when the restart type asks for it. The view is then
		/// re-enabled, and the window is reopened if it had been closed.
		/// </summary>
		private void InitAfterRestart()
		{
			CreateSketchAfterRestart();
			EnableWindow();
		}

		private void EnableWindow()
		{
			_mainViewModelManager.SetViewEnabled(true);

			// The window is created again only when shared state says it is not active, so an open
			// window is not duplicated.
			if (!_currentState.IsMainWindowActive)
				_revitWindow.CreateAndShow(_uiapp);
		}

		/// <summary>
		/// Commits a transaction that creates a Generic Model DirectShape and deletes it again. No
		/// new element is kept, but the document records a committed change.
		/// </summary>
		private void ShakePoints()
		{
			using (Transaction trans = new Transaction(_doc))
			{
				trans.Start("ShakePoints");

				DirectShape ds = DirectShape.CreateElement(_doc, new ElementId(BuiltInCategory.OST_GenericModel));

				_doc.Delete(ds.Id);

				trans.Commit();
			}
		}

		/// <summary>
		/// Returns false only when the user chooses Cancel, and then nothing is changed. With
		/// UseValid, the direct shapes reported as valid are deleted. Any other answer resets the
		/// whole sketch preview. Both of these run in one "UndoSketch" transaction.
		/// </summary>
		private bool PostNotValidSketchCurves(IList<IList<Curve>> inValidCurves)
		{
			var result = _notValidSketchCurvesMessage.Post(_doc, inValidCurves);

			if (result.Equals(NotValidSketchCurvesMessageResult.Cancel))
				return false;

			using (var transaction = new Transaction(_doc, "UndoSketch"))
			{
				transaction.Start();

				if (result.Equals(NotValidSketchCurvesMessageResult.UseValid))
				{
					var validDirShapeIds = _notValidSketchCurvesMessage.GetValidDirShapeIds(_doc);

					// Guarded so Delete is not called with an empty id collection.
					if (validDirShapeIds.Any())
						_doc.Delete(validDirShapeIds);
				}
				else
					_sketchPreviewCreator.ResetPreview();

				transaction.Commit();
			}

			return true;
		}

		/// <summary>
		/// The crease manager is bound to the document even when the element allows no creases.
		/// Only the insertion of the element's existing creases is skipped then.
		/// </summary>
		private void CreateInitialTopoCreases(ElementId initialElementId)
		{
			_creaseManager.Init(_doc);

			if (!_topoManager.DoesTopoElementAllowCreases)
				return;

			var curves = GetInitialCreasesAsCurves(initialElementId);

			// The extracted creases are inserted with the flag false, and the preview creases are
			// refreshed afterwards.
			_topoManager.InsertCurvesAsCreases(curves, false);
			_creaseManager.UpdatePreviewCreases();
		}

		private IList<Curve> GetInitialCreasesAsCurves(ElementId initialElementId)
		{
			return _creasesExtractor.Get(_doc, initialElementId);
		}

		/// <summary>
		/// Returns early for an invalid id or an element that is not a Toposolid. Only toposolids
		/// get their subdivisions made transparent.
		/// </summary>
		private void SetIniAppearanceForToposolidSubDivisions(ElementId topoElementId)
		{
			if (topoElementId.Equals(ElementId.InvalidElementId))
				return;

			var toposolid = _doc.GetElement(topoElementId) as Toposolid;

			if (toposolid == null)
				return;

			_interfaceManager.SetTransparancy(toposolid.GetSubDivisionIds());
		}

		private void SetDataToPreviewChanger()
		{
			_changeTopoElementTypeProvider.Init(_doc);
		}

		private void SetCreationTypeOnElement(ITopoElement topoElement)
		{
			_mainViewModelManager.SetInitialTypeElementCreation(topoElement.Type);
		}

		private void SetViewControlsVisibilities(ITopoElement topoElement)
		{
			// Main properties are enabled only when the element type is ToposolidPad; every other
			// type disables them.
			_mainViewModelManager.SetAreMainPropertiesEnabled(topoElement.Type.Equals(TopoElemType.ToposolidPad));
		}

		private void IninialiseToposolidProperties()
		{
			_propertiesManager.SetInitialProperties(_initialElementId);
		}

		private IList<IList<Curve>> CreateSketchIni(InClassName inClassName)
		{
			return CreateFromIniTopoElement(inClassName.TopoElementId);
		}

		/// <summary>
		/// Acts only for a FromBegin restart whose preview changed during the previous pass. A
		/// Continue restart keeps the sketch as it stands.
		/// </summary>
		private void CreateSketchAfterRestart()
		{
			if (!_currentState.RestartType.Equals(RestartType.FromBegin))
				return;

			if (!_sketchPreviewCreator.WasLastTimeChanged)
				return;

			using (var trans = new Transaction(_doc))
			{
				trans.Start("Sketch Recreate");
				_sketchPreviewCreator.Recreate();
				trans.Commit();
			}

			// The recreation runs in its own transaction, so it is registered as a separate undo
			// step.
			_undoRedoManager.AddToUndo();
		}

		/// <summary>
		/// Profile curves go straight into the sketch preview. The crease curves are handed back to
		/// the caller.
		/// </summary>
		private IList<IList<Curve>> CreateFromIniTopoElement(ElementId topoElementId)
		{
			var (profileCurves, creasesCurves) = _initialSketchCurvesDefines.Get(_doc, topoElementId);

			_sketchPreviewCreator.Create(profileCurves, true);

			return creasesCurves;
		}

		private void InitialiseUndoRedoManager()
		{
			if (IsRestart()) 
				return;

			_undoRedoManager.Init(_uidoc);
		}

		/// <summary>
		/// On a restart the minimum point distance from the first start is kept.
		/// </summary>
		private void SetTolerance(ITopoElement topoElement)
		{
			if (IsRestart()) 
				return;

			_projectTolerance.MinDistanceBetweenPoints = topoElement.GetMinDistanceBetweenPoints();
		}

		private ITopoElement CreateReferenceTopoElement(ElementId topoElementId)
		{
			return _topoMainElementFactory.CreatePreviewTopoElement(_doc, topoElementId);
		}

		/// <summary>
		/// Both the interface manager and the direct shape creator take the element's category. The
		/// initial element is hidden only when the element is valid and its Id differs from
		/// _initialElementId. The element and its category are unhidden in every case.
		/// </summary>
		private void SetIniAppearance(ITopoElement topoElement)
		{
			_interfaceManager.Init(_uiapp, topoElement.GetCategoryId());
			_directShapeCreator.SetTopoPointCategoryId(topoElement.GetCategoryId());

			if (topoElement.IsElemValid())
			{
				_interfaceManager.SetIniTopoSettings(topoElement.Id);

				if (IsNeedToHideIniElem(topoElement))
					HideIniElem(_initialElementId);
			}
			_interfaceManager.UnHideCategory(topoElement.GetCategoryId());
			_interfaceManager.UnHideElement(topoElement.Id);
		}

		private void HideIniElem(ElementId elementId)
		{
			_interfaceManager.HideElementOnAllOpenedViews(_doc.GetElement(elementId));
		}

		private bool IsNeedToHideIniElem(ITopoElement topo)
		{
			// True when the preview element is a different element from the one the session
			// started on.
			return _initialElementId.Equals(topo.Id) == false;
		}

		/// <summary>
		/// Each step returns (isLoopEnded, finished). If the main window is no longer active, the
		/// loop ends, and finished is true only when the escape came from Revit. Otherwise the view
		/// controls are set for the current mode before dispatching.
		/// </summary>
		private (bool isLoopEnded, bool finished) StartSingleMainLoop()
		{
			if (!_currentState.IsMainWindowActive)
				return (true, IoCContainer.CurrentState.EscSender.Equals(EscSender.Revit));

			SetControlsToView();

			var mainMode = _currentState.MainMode;

			switch (mainMode)
			{
				case MainMode.Start:
					return StartPointSelectionMode();
				case MainMode.PickPoints:
					// PickPoints throws just like an unknown mode, so no path may set MainMode to
					// PickPoints before a step.
					throw new ArgumentOutOfRangeException();
				case MainMode.AddPoints:
					return StartAddPointsMode();
				case MainMode.AddFace:
					return StartAddFacePoints();
				case MainMode.SlopePath:
					return StartSlopePath();
				case MainMode.InsertMidPoints:
					return StartInsertMidPints();
				case MainMode.SurfaceFromEdge:
					return StartSurfaceFromEdge();
				case MainMode.AddLines:
					return StartAddLines();
				case MainMode.EditSketch:
					return StartEditSketchWithCurveDrawer();
				case MainMode.MainProperties:
					return ShowMainPropertiesWindow();
				case MainMode.EditToposolidType:
					// Ends the loop with finished false, so StartMain reports failure and
					// ProceedFinish takes the rollback-and-erase-redo path.
					return (true, false);
				case MainMode.MatchReferenceSurface:
					return StartMatchReferenceSurface();
				case MainMode.ChangeTopoElementType:
					return ChangeTopoElementType();
				case MainMode.SplitLine:
					return SplitLine();
				case MainMode.Simplify:
					return Simplify();
				case MainMode.ResetSketch:
					return ResetSketch();
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// After the curve drawer returns, the mode goes back to Start with an invalid post action.
		/// Returning (false, false) makes the loop run point selection next.
		/// </summary>
		private (bool placed, bool finished) StartEditSketchWithCurveDrawer()
		{
			_curveDrawerEditSketch.Start(_uiapp);

			_currentState.PostAction = PostAction.Invalid;
			_currentState.MainMode = MainMode.Start;

			return (false, false);
		}

		/// <summary>
		/// The launch check result is returned as the loop-ended flag. When launching is not
		/// possible, the mode falls back to Start.
		/// </summary>
		private (bool placed, bool finished) StartEditSketch()
		{
			var result = _inPlaceCutManager.IsEditSketchPossibleToLaunch(_doc.GetElement(_initialElementId));

			if (!result)
				_currentState.MainMode = MainMode.Start;

			return (result, false);
		}

		/// <summary>
		/// If editing the sketch cannot be launched, the mode reverts to Start and nothing changes.
		/// Otherwise the preview is reset in its own transaction and registered as an undo step. In
		/// both paths MainMode ends as Start.
		/// </summary>
		private (bool placed, bool finished) ResetSketch()
		{
			if (!_inPlaceCutManager.IsEditSketchPossibleToLaunch(_doc.GetElement(_initialElementId)))
			{
				_currentState.MainMode = MainMode.Start;
				return (false, false);
			}

			using (var transaction = new Transaction(_doc))
			{
				transaction.Start("Reset sketch");

				_sketchPreviewCreator.ResetPreview();

				transaction.Commit();
			}

			_undoRedoManager.AddToUndo();

			_currentState.PostAction = PostAction.Invalid;
			_currentState.MainMode = MainMode.Start;

			return (false, false);
		}

		/// <summary>
		/// Returning (false, false) keeps the loop running. The next pass uses whatever MainMode
		/// the simplify tool left.
		/// </summary>
		private (bool placed, bool finished) Simplify()
		{
			_simplifyProvider.Start(_uiapp);

			return (false, false);
		}

		/// <summary>
		/// As with Simplify, the loop continues with the mode the split-line tool leaves behind.
		/// </summary>
		private (bool placed, bool finished) SplitLine()
		{
			_splitLineSelectionProvider.Start(_uiapp);

			return (false, false);
		}

		/// <summary>
		/// The type-change provider was initialised with the document in SetDataToPreviewChanger;
		/// the loop continues afterwards.
		/// </summary>
		private (bool placed, bool finished) ChangeTopoElementType()
		{
			_changeTopoElementTypeProvider.Start();

			return (false, false);
		}

		/// <summary>
		/// Stays in the loop. If MainProperties is still the mode when the loop ends,
		/// IsEndedWithRestart routes the session to RaiseEditModeEvent.
		/// </summary>
		private (bool placed, bool finished) ShowMainPropertiesWindow()
		{
			_mainPropertiesProvider.Start(_uiapp);

			return (false, false);
		}

		/// <summary>
		/// Starts with an empty list of element ids and passes the provider's tuple straight back
		/// as the loop result.
		/// </summary>
		private (bool placed, bool finished) StartMatchReferenceSurface()
		{
			return _matchReferenceSurfaceProvider.Start(_uiapp, new List<ElementId>());
		}

		/// <summary>
		/// The add-lines, surface-from-edge, insert-midpoints and slope-path tools below all return
		/// (false, false), so control always comes back to the dispatch loop.
		/// </summary>
		private (bool placed, bool finished) StartAddLines()
		{
			_addLinesSelectionProvider.Start(_uiapp);

			return (false, false);
		}

		private (bool placed, bool finished) StartSurfaceFromEdge()
		{
			_surfaceFromEdgeSelectionProvider.Start(_uiapp);

			return (false, false);
		}

		private (bool placed, bool finished) StartInsertMidPints()
		{
			_insertMidPointsSelectionProvider.Start(_uiapp);

			return (false, false);
		}

		private (bool placed, bool finished) StartSlopePath()
		{
			_slopePathFromPointProvider.Start(_uiapp);

			return (false, false);
		}

		/// <summary>
		/// The faces adder's own result decides whether the loop ends.
		/// </summary>
		private (bool placed, bool finished) StartAddFacePoints()
		{
			return _facesAdder.Start(_uiapp);
		}

		/// <summary>
		/// The points adder's own result decides whether the loop ends.
		/// </summary>
		private (bool placed, bool finished) StartAddPointsMode()
		{
			return _pointsAdder.Start(_uiapp);
		}

		/// <summary>
		/// Point selection is the Start mode, where the other tools send the loop back. Its result
		/// can end the session.
		/// </summary>
		private (bool placed, bool finished) StartPointSelectionMode()
		{
			return _pointsSelector.Start(_uiapp);
		}

		private void SetControlsToView()
		{
			// Called before every dispatch, so the views match the mode that is about to run.
			_viewSetter.SetViews(_currentState.MainMode);
		}

		/// <summary>
		/// Skipped on a restart so the direct shape creator and connected-points manager keep their
		/// first binding.
		/// </summary>
		private void InitEntities()
		{
			if (IsRestart()) 
				return;

			_directShapeCreator.Init(_doc);
			_getConnectedPointsPointsManager.Init(_uidoc);
		}

		/// <summary>
		/// Existing points are deleted and the visualisation is refreshed before new points are
		/// created from the element. The main window is activated last.
		/// </summary>
		private void CreateInitialTopoPoints(ITopoElement topo)
		{
			DeletePreviousTopoPoints();
			_topoManager.UpdateVisualisation();
			_topoManager.Create(_uiapp, topo);
			_revitWindow.Activate();
		}

		private void DeletePreviousTopoPoints()
		{
			_topoPointsCollector.DeleteAllCurrentPoints();
		}
	}
}
