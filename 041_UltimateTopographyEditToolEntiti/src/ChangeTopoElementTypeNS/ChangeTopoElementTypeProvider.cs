/*
 * Starts a change of the current topo element's type. Start reads the type selected in the main
 * view model, records an undo step, switches the tool into editing mode and passes the type to the
 * preview changer. Init must run first so the preview changer holds the Revit document.
 */
namespace UltimateTopographyEditTool.Entities.ChangeTopoElementTypeNS
{
	using Autodesk.Revit.DB;

	using Common.DTO.TopoElementNS;
	using Common;
	using Common.EnumsNS;

	using CommonToolsNS.CurrentStateNS;
	using CommonToolsNS.TopoManagerNS;
	using CommonToolsNS.UndoRedoManagerNS;
	using ViewEntitiesNS.MainViewModelManagerNS;
	using PreviewChangerNS;
	using View.TopoTableControllerNS;
	using ViewEntitiesNS;
	using System.Windows;

    internal class ChangeTopoElementTypeProvider : IChangeTopoElementTypeProvider
    {
		private readonly IMainViewModelManager _mainViewModelManager;
		private readonly IPreviewChanger _previewChanger;
		private readonly ICurrentState _currentState;
		private readonly IUndoRedoManager _undoRedoManager;

		public ChangeTopoElementTypeProvider
		(
			IMainViewModelManager mainViewModelManager,
			IPreviewChanger previewChanger,
			ICurrentState currentState,
			IUndoRedoManager undoRedoManager
		)
        {
			_mainViewModelManager = mainViewModelManager;
			_previewChanger = previewChanger;
			_currentState = currentState;
			_undoRedoManager = undoRedoManager;
		}

		public void Start()
		{
			var newType = GetNewTopoElemType();
			// The undo step is recorded before the preview changer alters the element, so the
			// state it captures is the one from before the type change.
			_undoRedoManager.AddToUndo();
			_currentState.MainMode = MainMode.Editing;
			_previewChanger.Change(newType);
		}

		public void Init(Document doc)
		{
			_previewChanger.Init(doc);
		}

		private TopoElemType GetNewTopoElemType()
		{
			return _mainViewModelManager.GetCurrentTopoElementType();
		}
	}
}
