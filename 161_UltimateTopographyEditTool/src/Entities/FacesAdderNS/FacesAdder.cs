/*
 * Runs an interactive loop in which the user picks elements on the terrain, highlights the preview
 * points of the picked faces, and can insert those points into the topography. Start stores the
 * active document and resets the shared IoCContainer.CurrentState. It then dispatches on
 * CurrentState.PostAction, which other code sets: None means pick again, and other values rebuild
 * the preview, insert points, undo or redo. Each handler returns false to keep looping, and the
 * loop ends on a recorded escape, an inactive main window or an action it does not handle. Each
 * document change here runs inside its own Revit transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FiltersFactory;
using UltimateTopographyEditTool.Entities.CommonToolsNS.FinishWithoutInsertMessageNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsCollectorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewChangeManagerNS;
using UltimateTopographyEditTool.Entities.CurveDrawerEditSketchNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FacesAdderSelectionProviderNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.ViewModelManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

	internal class FacesAdder : IFacesAdder
	{
		private readonly IFiltersFactory _filtersFactory;

		private readonly IViewModelManager _viewModelManager;

		private readonly ITopoManager _topoManager;

		private readonly IUndoRedoManager _undoRedoManager;

		private readonly IFinishWithoutInsertMessage _finishWithoutInsertMessage;

		private readonly IFacesAdderSelectionProvider _facesAdderSelectionProvider;

		private readonly IViewChangeManager _viewChangeManager;

		private readonly IMainViewModelManager _mainViewModelManager;

		private readonly ICreaseManager _creaseManager;

		private readonly ITopoPointsCollector _topoPointsCollector;

		private readonly ICurveDrawerEditSketch _curveDrawerEditSketch;

		/// <summary>
		/// _uiDoc and _doc are set by InitIniState on each Start, so every other method relies on
		/// Start having run first.
		/// </summary>
		private UIDocument _uiDoc;

		private Autodesk.Revit.DB.Document _doc;

		public FacesAdder(IFiltersFactory filtersFactory, IViewModelManager viewModelManager, ITopoManager topoManager, IUndoRedoManager undoRedoManager, IFinishWithoutInsertMessage finishWithoutInsertMessage, IFacesAdderSelectionProvider facesAdderSelectionProvider, IViewChangeManager viewChangeManager, IMainViewModelManager mainViewModelManager, ICreaseManager creaseManager, ITopoPointsCollector topoPointsCollector, ICurveDrawerEditSketch curveDrawerEditSketch)
		{
			_filtersFactory = filtersFactory;
			_viewModelManager = viewModelManager;
			_topoManager = topoManager;
			_undoRedoManager = undoRedoManager;
			_finishWithoutInsertMessage = finishWithoutInsertMessage;
			_facesAdderSelectionProvider = facesAdderSelectionProvider;
			_viewChangeManager = viewChangeManager;
			_mainViewModelManager = mainViewModelManager;
			_creaseManager = creaseManager;
			_topoPointsCollector = topoPointsCollector;
			_curveDrawerEditSketch = curveDrawerEditSketch;
		}

		public (bool success, bool create) Start(UIApplication uiApp)
		{
			InitIniState(uiApp);
			return StartSelectionLoop();
		}

		private void InitIniState(UIApplication uiApp)
		{
			_uiDoc = uiApp.ActiveUIDocument;
			_doc = uiApp.ActiveUIDocument.Document;
			// Clearing the escape flag and the action matters, because StartSingleLoop would
			// otherwise exit or dispatch at once on state left from an earlier run.
			IoCContainer.CurrentState.EscSender = EscSender.None;
			_viewModelManager.AddFacesSetDensity(PreviewDensity.Undefined);
			IoCContainer.CurrentState.PostAction = PostAction.None;
		}

		/// <summary>
		/// Both returned flags are false on every path, however the loop ended.
		/// </summary>
		private (bool node_AddfacesExp_jsonConvert, bool SKAddFacesClick) StartSelectionLoop()
		{
			// The body is empty because each handler does its work inside StartSingleLoop; a true
			// result from it means stop.
			while (!StartSingleLoop())
			{
			}
			// When the tool is in sketch edit mode, pending points and highlights are left as they
			// are.
			if (!IsInToSketchModeFromUndoRedo())
			{
				CheckForInsertPreviewPoints();
				FullUnhighlightElements();
			}
			return (node_AddfacesExp_jsonConvert: false, SKAddFacesClick: false);
		}

		private bool IsInToSketchModeFromUndoRedo()
		{
			return _curveDrawerEditSketch.IsInEditSketchMode();
		}

		private void CheckForInsertPreviewPoints()
		{
			// RedoDrawSketch skips the prompt. Otherwise the user is asked about points still
			// highlighted but not inserted, and only a true answer inserts them.
			if (!IoCContainer.CurrentState.PostAction.Equals(PostAction.RedoDrawSketch))
			{
				if (_facesAdderSelectionProvider.ArePointsAny() && _finishWithoutInsertMessage.ShowMessage(TopoHighlightedElementType.NewPoints))
				{
					// InsertPoints resets PostAction to None, so the value is saved here and put
					// back after the insert.
					PostAction postAction = IoCContainer.CurrentState.PostAction;
					InsertPoints();
					IoCContainer.CurrentState.PostAction = postAction;
				}
			}
		}

		private void FullUnhighlightElements()
		{
			using Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(_doc);
			transaction.Start("UnhighlightElements");
			_facesAdderSelectionProvider.UnhighlightAll();
			_topoPointsCollector.UpdatePoints();
			transaction.Commit();
		}

		private bool StartSingleLoop()
		{
			// The checks run in order: a recorded escape or an inactive main window ends the loop
			// before any action is dispatched.
			if (IoCContainer.CurrentState.EscSender.Equals(EscSender.SkAddFacesEscFace))
			{
				return true;
			}
			if (!IoCContainer.CurrentState.IsMainWindowActive)
			{
				return true;
			}
			switch (IoCContainer.CurrentState.PostAction)
			{
			case PostAction.None:
				return SelectFace();
			case PostAction.DensityElevationChanged:
				return ChangeDensityOrElevation();
			case PostAction.InsertPoints:
				return InsertPoints();
			case PostAction.UndoClicked:
				return UndoPoints();
			case PostAction.RedoClicked:
				return Redo();
			// Any other PostAction value, RedoDrawSketch included, ends the loop.
			default:
				return true;
			}
		}

		private bool Redo()
		{
			// PostAction is cleared before redoing, so the next pass returns to picking a face.
			IoCContainer.CurrentState.PostAction = PostAction.None;
			_undoRedoManager.RedoLast();
			return false;
		}

		private bool UndoPoints()
		{
			IoCContainer.CurrentState.PostAction = PostAction.None;
			_undoRedoManager.UndoLast();
			return false;
		}

		private bool InsertPoints()
		{
			// Points are read before PostAction is reset. An empty list returns early, without
			// unhighlighting or changing the density.
			IList<ITopoPoint> points = GetPoints();
			IoCContainer.CurrentState.PostAction = PostAction.None;
			if (!points.Any())
			{
				return false;
			}
			FullUnhighlightElements();
			_viewModelManager.AddFacesSetDensity(PreviewDensity.Undefined);
			// Points are added only if at least one passes CanBeAdded, but the whole list is
			// passed on. For example, with three highlighted points of which one can be added, all
			// three go to AddTopoPointsToTopo and one undo step is recorded.
			if (CheckIsPossibleToAddAnyPoint(points))
			{
				_topoManager.AddTopoPointsToTopo(points);
				UpdatePreviewCreases();
				_undoRedoManager.AddToUndo();
			}
			return false;
		}

		private bool CheckIsPossibleToAddAnyPoint(IList<ITopoPoint> topoPoints)
		{
			// Any stops at the first point that can be added.
			return topoPoints.Any((ITopoPoint x) => _topoPointsCollector.CanBeAdded(x));
		}

		private void UpdatePreviewCreases()
		{
			using Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(_doc);
			transaction.Start("UpdatePreviewCreases");
			_topoPointsCollector.UpdatePoints();
			_creaseManager.UpdatePreviewCreases();
			transaction.Commit();
		}

		private IList<ITopoPoint> GetPoints()
		{
			using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(_doc))
			{
				transaction.Start("GetHighlightedTopoPoints");
				IList<ITopoPoint> highlightedTopoPoints = _facesAdderSelectionProvider.GetHighlightedTopoPoints();
				transaction.Commit();
				return highlightedTopoPoints;
			}
		}

		private bool SelectFace()
		{
			// flag never changes, so a successful pick also returns false and the loop goes on
			// picking.
			bool flag = false;
			Autodesk.Revit.DB.Reference reference = GetReference();
			// A null reference comes from a failed or cancelled pick. Returning false lets
			// StartSingleLoop check the escape flag on the next pass.
			if (reference == null)
			{
				return false;
			}
			using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(_doc))
			{
				transaction.Start("SelectFace");
				_facesAdderSelectionProvider.Proceed(reference);
				_topoPointsCollector.UpdatePoints();
				transaction.Commit();
				return flag;
			}
		}

		private Autodesk.Revit.DB.Reference GetReference()
		{
			// The prompt is looked up outside the try, so errors from the lookup are not handled
			// as a cancelled pick.
			string value = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.SelectElementOnTerrain);
			try
			{
				// The flag is reset before each pick, so the catch below can tell whether it was
				// set while the pick was open.
				IoCContainer.CurrentState.EscSender = EscSender.None;
				return _uiDoc.Selection.PickObject(ObjectType.Element, _filtersFactory.GetAddFacesSelectionFilter(_uiDoc), value);
			}
			catch (InvalidOperationException)
			{
				// On Revit's InvalidOperationException the previous view is restored if possible,
				// or else the main window is closed; null is returned in both cases.
				if (!_viewChangeManager.SetPreviousView())
				{
					_mainViewModelManager.CloseView();
				}
				return null;
			}
			catch
			{
				// Any other failure, such as the user pressing Esc, counts as leaving face
				// selection only when no escape or action is already recorded. Otherwise the
				// recorded action is dispatched on the next pass.
				if (IoCContainer.CurrentState.EscSender.Equals(EscSender.None) && IoCContainer.CurrentState.PostAction.Equals(PostAction.None))
				{
					IoCContainer.CurrentState.EscSender = EscSender.SkAddFacesEscFace;
					IoCContainer.CurrentState.MainMode = MainMode.None;
				}
				return null;
			}
		}

		private bool ChangeDensityOrElevation()
		{
			using (Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(_doc))
			{
				// Preview points are rebuilt and the selection is highlighted again, both in one
				// transaction.
				transaction.Start("ChangeDensityOrElevation");
				_topoPointsCollector.UpdatePoints();
				_facesAdderSelectionProvider.RehighlightSelected();
				transaction.Commit();
			}
			// PostAction is cleared after the commit, so the next pass returns to picking.
			IoCContainer.CurrentState.PostAction = PostAction.None;
			return false;
		}
	}
}
