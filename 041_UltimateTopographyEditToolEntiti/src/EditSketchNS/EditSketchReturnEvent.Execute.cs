/*
 * Takes the id of a created element and an undo mark, and on execution either rolls back or
 * finishes a sketch edit. If the undo history no longer holds the mark, it undoes to the initial
 * mark when one exists and stops. Otherwise it flattens the sketch profile of the Toposolid or
 * Floor into preview curves and records whether any undo steps lie back to the mark. It then
 * returns to that mark with the view saved and restored, and restarts the application for an open
 * document.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DialogBoxesSupressorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.EditSketchNS;

internal partial class EditSketchReturnEvent : IEditSketchReturnEvent {
   public EditSketchReturnEvent(
     IUndoRedoManager undoRedoManager,
     IViewNavigator viewNavigator,
     ISketchPreviewCreator sketchPreviewCreator,
     IDialogBoxesSupressor dialogBoxesSupressor
   ) {
      _undoRedoManager = undoRedoManager;
      _viewNavigator = viewNavigator;
      _sketchPreviewCreator = sketchPreviewCreator;
      _dialogBoxesSupressor = dialogBoxesSupressor;
   }

   private readonly IViewNavigator _viewNavigator;
   private readonly IUndoRedoManager _undoRedoManager;
   private readonly ISketchPreviewCreator _sketchPreviewCreator;
   private readonly IDialogBoxesSupressor _dialogBoxesSupressor;


   private ExternalEvent? _extEvent;
   private ElementId? _copiedElmId;
   private PositionMark? _positionMark;
   private Document? _doc;


   public void Init() {
      _extEvent = ExternalEvent.Create(this);
   }


   /// <summary>
   /// The call is ignored before Init or while an earlier raise is still pending; in that case the
   /// id and mark from the earlier raise are kept.
   /// </summary>
   public void Raise(
     ElementId copyiedElemId,
     PositionMark positionMark
   ) {
      if (_extEvent == null) {
         return;
      }

      if (_extEvent.IsPending) {
         return;
      }

      _copiedElmId = copyiedElemId;
      _positionMark = positionMark;
      _extEvent.Raise();
   }


   public void Execute(UIApplication uiApp) {
      Initialise(uiApp);
      _dialogBoxesSupressor.DisActivate();

      if (!_undoRedoManager.DoesUndoContainMark(_positionMark!)) {
         if (_undoRedoManager.DoesUndoContainInitialMark())
            _undoRedoManager.UndoToInitialMark();

         return;
      }

      // Curves and the change flag are read before ReturnToMark, so they come from the document
      // and undo history as they stand after the sketch edit.
      SetNewCurvesToPreview(_copiedElmId!);

      SetIsWasChanged();
      _viewNavigator.Save(uiApp.ActiveUIDocument);
      _undoRedoManager.ReturnToMark(_positionMark!);
      _viewNavigator.Restore();
      IoCContainer.ApplicationFacade.Restart(RestartType.OpenDocument);
   }

   private void SetIsWasChanged() {
      // For example, three undo steps back to the mark give true; zero steps give false.
      var undoCount = _undoRedoManager.UndoCountTo(_positionMark!);
      var isWasChanged = undoCount > 0;
      _sketchPreviewCreator.SetWasChanged(isWasChanged);
   }

   private void SetNewCurvesToPreview(ElementId elmId) {
      var curves = GetCurvesFromElement(elmId);
      _sketchPreviewCreator.SetCurvesToRecreate(curves!);
   }

   /// <summary>
   /// An invalid id, a missing or invalid element, or an element that is neither Toposolid nor
   /// Floor yields an empty list.
   /// </summary>
   private IList<Curve> GetCurvesFromElement(ElementId elmId) {
      if (!CheckElem(elmId))
         return [];

      var sketch = GetSketch(elmId);
      if (sketch is null)
         return [];

      // Each CurveArray is one profile loop, and all loops are joined into one list: an outer loop
      // of four curves and a hole of three give seven curves with no loop boundary kept.
      return sketch.Profile.Cast<CurveArray>().SelectMany(s => s.Cast<Curve>()).ToList();
   }

   private Sketch? GetSketch(ElementId elmId) {
      var el = _doc!.GetElement(elmId);
      switch (el) {
         case Toposolid toposolis:
            return _doc.GetElement(toposolis.SketchId) as Sketch;
         case Floor floor:
            return _doc.GetElement(floor.SketchId) as Sketch;
      }

      return null;
   }


   private void Initialise(UIApplication uiApp) {
      _doc = uiApp.ActiveUIDocument.Document;
   }


   private bool CheckElem(ElementId sketchElementId) {
      if (sketchElementId.Equals(ElementId.InvalidElementId)) {
         return false;
      }

      var elem = _doc!.GetElement(sketchElementId);
      if (elem == null) {
         return false;
      }

      return elem.IsValidObject;
   }
}
