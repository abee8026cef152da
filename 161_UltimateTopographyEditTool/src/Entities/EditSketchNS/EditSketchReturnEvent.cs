/*
 * Returns to sketch editing after an element has been created from a sketch. It reads the created
 * element's sketch curves and records whether anything changed since a saved undo position. It
 * then rolls the document back to that position and restarts the tool in sketch mode. Raise stores
 * the element id and mark and queues the external event; Execute does the work inside the Revit
 * API context. If the undo history no longer holds the mark, Execute only rolls back to the
 * initial mark, when one exists, and stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ViewNavigatorNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthPreviewCreatorNS;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DialogBoxesSupressorNS;
using UltimateTopographyEditTool.Common.EnumsNS;


namespace UltimateTopographyEditTool.Entities.EditSketchNS
{
    class EditSketchReturnEvent : IEditSketchReturnEvent, IExternalEventHandler
    {
        private readonly IUndoRedoManager _undoRedoManager;
        private readonly IViewNavigator _viewNavigator;
        private readonly ISketchPreviewCreator _sketchPreviewCreator;
        private readonly IDialogBoxesSupressor _dialogBoxesSupressor;

        private ExternalEvent _extEvent;
        private ElementId _copiedElmId;
        private PositionMark _positionMark;
        private Document _doc;


        public EditSketchReturnEvent(
            IUndoRedoManager undoRedoManager, 
            IViewNavigator viewNavigator,
            ISketchPreviewCreator sketchPreviewCreator,
            IDialogBoxesSupressor dialogBoxesSupressor)
        {
            _undoRedoManager = undoRedoManager;
            _viewNavigator = viewNavigator;
            _sketchPreviewCreator = sketchPreviewCreator;
            _dialogBoxesSupressor = dialogBoxesSupressor;
        }


        public void Init()
        {
            _extEvent = ExternalEvent.Create(this);
        }

        /// <summary>
        /// Calls made before Init, or while an earlier raise is still pending, are dropped. The
        /// stored id and mark therefore stay those of the pending request.
        /// </summary>
        public void Raise(ElementId copyiedElemId, PositionMark positionMark)
        {
            if (!(_extEvent is { }))
                return;

            if (_extEvent.IsPending)
                return;

            _copiedElmId = copyiedElemId;
            _positionMark = positionMark;

            _extEvent.Raise();
        }

        public void Execute(UIApplication uiApp)
        {
            Initialise(uiApp);

            _dialogBoxesSupressor.DisActivate();

            // Without the mark there is no position to return to, so the curves are not read and
            // no restart happens.
            if (!_undoRedoManager.DoesUndoContainMark(_positionMark))
            {
                if (_undoRedoManager.DoesUndoContainInitialMark())
                    _undoRedoManager.UndoToInitialMark();
                return;
            }

            // Curves and the change count are read before ReturnToMark alters the undo state.
            SetNewCurvesToPreview(_copiedElmId);
            SetIsWasChanged();

            // The active view state is saved before the rollback and restored right after it.
            _viewNavigator.Save(uiApp.ActiveUIDocument);
            _undoRedoManager.ReturnToMark(_positionMark);
            _viewNavigator.Restore();

            IoCContainer.ApplicationFacade.Restart(RestartType.Sketch);
        }


        private void SetIsWasChanged()
        {
            // wasChanged is true only when the number of undo steps to the mark is greater than
            // NumNumbers.Zero.
            bool wasChanged = _undoRedoManager.UndoCountTo(_positionMark) > Consts.Numbers.NumNumbers.Zero;
            _sketchPreviewCreator.SetWasChanged(wasChanged);
        }

        private void SetNewCurvesToPreview(ElementId elmId)
        {
            var curves = GetCurvesFromElement(elmId);
            _sketchPreviewCreator.SetCurvesToRecreate(curves);
        }

        private IList<Curve> GetCurvesFromElement(ElementId elmId)
        {
            // Each failed check yields an empty list instead of null, so the preview always
            // receives a list.
            if (!CheckElem(elmId))
                return new List<Curve>();

            Sketch sketch = GetSketch(elmId);
            if (!(sketch is { }))
                return new List<Curve>();

            // Profile holds one CurveArray per loop, and all loops are flattened into a single
            // list. An outer loop of four lines and an inner loop of three lines yield seven
            // curves, with no loop boundaries kept.
            var curves = sketch.Profile.Cast<CurveArray>().SelectMany(s => s.Cast<Curve>()).ToList();

            return curves;
        }

        /// <summary>
        /// Only Toposolid and Floor elements have their sketch looked up. Any other element, or a
        /// SketchId that does not resolve to a Sketch, gives null and so an empty curve list.
        /// </summary>
        private Sketch GetSketch(ElementId elmId)
        {
            Element elm = _doc.GetElement(elmId);

            if (elm is Toposolid topo)
                return _doc.GetElement(topo.SketchId) as Sketch;
            else if (elm is Floor floor)
                return _doc.GetElement(floor.SketchId) as Sketch;

            return null;
        }


        /// <summary>
        /// Execute calls this first, because every element lookup reads _doc.
        /// </summary>
        private void Initialise(UIApplication uiApp)
        {
            _doc = uiApp.ActiveUIDocument.Document;
        }


        /// <summary>
        /// Returns false for InvalidElementId or for an id with no element in the document;
        /// otherwise the element's IsValidObject decides.
        /// </summary>
        private bool CheckElem(ElementId sketchElementId)
        {
            if (sketchElementId.Equals(ElementId.InvalidElementId))
                return Consts.Numbers.BoolNums.False;

            Element sketch = _doc.GetElement(sketchElementId);
            if (!(sketch is { }))
                return Consts.Numbers.BoolNums.False;

            return sketch.IsValidObject;
        }

        public string GetName()
        {
            return nameof(EditSketchReturnEvent);
        }
    }
}
