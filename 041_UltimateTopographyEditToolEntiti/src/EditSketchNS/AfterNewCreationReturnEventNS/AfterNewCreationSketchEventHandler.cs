/*
 * Runs the return from creating a new sketch element in two external event passes. The first
 * Execute only re-raises the event. The second disables the CreateNew updater, reads the element
 * id the updaters manager recorded, and hands it with the stored undo mark to
 * IEditSketchReturnEvent. Init must run before Raise, since Raise does nothing while no
 * ExternalEvent exists.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.UpdatersNS;


namespace UltimateTopographyEditTool.Entities.EditSketchNS.AfterNewCreationReturnEventNS;
/// <summary>
/// Отключает апдейтер
/// Получает созданный элемент эскиза
/// Дальше передает управление <see cref="EditSketchReturnEvent" />
/// </summary>
internal class AfterNewCreationSketchEventHandler : IExternalEventHandler, IAfterNewCreationReturnEvent {
   public AfterNewCreationSketchEventHandler(
     IUpdatersManager updatersManager,
     IEditSketchReturnEvent editSketchReturnEvent
   ) {
      _updatersManager = updatersManager;
      _editSketchReturnEvent = editSketchReturnEvent;
   }

   private const int CaseReturn = 0;
   private const int CaseWorker = 1;

   private readonly IUpdatersManager _updatersManager;
   private readonly IEditSketchReturnEvent _editSketchReturnEvent;
   private ExternalEvent? _extEvent;
   private int _case;
   private PositionMark? _positionMark;


   public void Execute(UIApplication app) {
      if (_case != CaseReturn && _case != CaseWorker)
         return;

      // First pass: switches to the worker case and queues the same event again, so Return runs in
      // a later Execute call.
      if (_case == CaseReturn) {
         _case = CaseWorker;
         _extEvent!.Raise();
         return;
      }

      // Resetting to CaseReturn before Return lets the next Raise start again at the first pass.
      _case = CaseReturn;
      Return();
   }

   private void Return() {
      DisableUpdater();
      var modelElementId = GetCreatedElemId();
      _editSketchReturnEvent.Raise(modelElementId!, _positionMark!);
   }

   private ElementId? GetCreatedElemId() {
      return _updatersManager.GetIntermediateSketchCreatedElementId();
   }


   private void DisableUpdater() {
      _updatersManager.SetUpdaterEnable(UpdaterType.CreateNew, false);
   }


   public string GetName() {
      return nameof(AfterNewCreationSketchEventHandler);
   }

   public void Init() {
      _extEvent = ExternalEvent.Create(this);
      _case = CaseReturn;
   }


   /// <summary>
   /// Each Raise restarts at the first pass and replaces the stored undo mark.
   /// </summary>
   public void Raise(PositionMark positionMark) {
      _case = CaseReturn;
      _positionMark = positionMark;

      _extEvent?.Raise();
   }
}
