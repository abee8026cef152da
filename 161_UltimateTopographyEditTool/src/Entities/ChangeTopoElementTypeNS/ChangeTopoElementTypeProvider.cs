/*
 * Switches the topography element's preview type to the type currently chosen in the main view
 * model. Init passes the Revit document to the preview changer. Start then reads the chosen type,
 * applies it through the preview changer, records an undo step and puts the tool into Preview
 * mode.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.ChangeTopoElementTypeNS.PreviewChangerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.MainViewModelManagerNS;

namespace UltimateTopographyEditTool.Entities.ChangeTopoElementTypeNS
{
    internal class ChangeTopoElementTypeProvider : IChangeTopoElementTypeProvider
    {
        private readonly IMainViewModelManager _mainViewModelManager;
        private readonly IPreviewChanger _previewChanger;
        private readonly ICurrentState _currentState;
        private readonly IUndoRedoManager _undoRedoManager;

        public ChangeTopoElementTypeProvider(IMainViewModelManager mainViewModelManager, IPreviewChanger previewChanger, ICurrentState currentState, IUndoRedoManager undoRedoManager)
        {
            _mainViewModelManager = mainViewModelManager;
            _previewChanger = previewChanger;
            _currentState = currentState;
            _undoRedoManager = undoRedoManager;
        }

        /// <summary>
        /// The undo step is recorded and Preview mode is set even when the chosen type equals the
        /// current one, in which case the changer returns without changing anything.
        /// </summary>
        public void Start()
        {
            var newTopoElemType = GetNewTopoElemType();

            _previewChanger.Change(newTopoElemType);

            _undoRedoManager.AddToUndo();
            _currentState.MainMode = Common.EnumsNS.MainMode.Preview;
        }   

        /// <summary>
        /// Call this before Start so the changer holds the document that its helpers read.
        /// </summary>
        public void Init(Document doc)
        {
            _previewChanger.Init(doc);
        }

        private Common.EnumsNS.TopoElemType GetNewTopoElemType()
        {
            var newTopoElementType = _mainViewModelManager.GetCurrentTopoElementType();
            return newTopoElementType;
        }
    }
}
